/*
 * View for editing a maths channel equation; whenever it is given a non-null equation as data
 * context, the embedded expression builder refreshes its text.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for MathsChannelEquationView.xaml
    /// </summary>
    public partial class MathsChannelEquationView : UserControl
    {
        public MathsChannelEquationView() => InitializeComponent();

        private void ExpressionBuilder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The explicit cast throws if DataContext holds some other type; a null context leaves
            // the builder untouched.
            if ((MathsChannelEquation)DataContext != null)
                ExpressionBuilder.SetText();
        }
    }
}
