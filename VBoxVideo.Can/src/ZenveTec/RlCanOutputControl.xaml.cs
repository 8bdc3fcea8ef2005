using System.Windows;
using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for RlCanOutputControl.xaml
    /// </summary>
    public partial class RlCanOutputControl : UserControl
    {
        #region Title
        /// <summary>
        /// The title Property
        /// </summary>
        public static DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(RlCanOutputControl), null);

        /// <summary>
        /// Gets or sets The title.
        /// </summary>
        public string Title
        {
            // The title has no default metadata, so it is null until set.
            get { return (string)GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }
        #endregion Title

        #region ShowSeparator
        /// <summary>
        /// The ShowSeparator Property
        /// </summary>
        public static DependencyProperty ShowSeparatorProperty = DependencyProperty.Register(
            "ShowSeparator", typeof(bool), typeof(RlCanOutputControl), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether to show or hide separator.
        /// </summary>
        public bool ShowSeparator
        {
            // Defaults to true, so the separator shows unless a binding or setter turns it off.
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { this.SetValue(ShowSeparatorProperty, value); }
        }
        #endregion ShowSeparator

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RlCanOutputControl"/> class.
        /// </summary>
        public RlCanOutputControl()
        {
            // Builds the layout from XAML; Title and ShowSeparator are read by its bindings.
            this.InitializeComponent();
        }
        #endregion Constructors
    }
}
