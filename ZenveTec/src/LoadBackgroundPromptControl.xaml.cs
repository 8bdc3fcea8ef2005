/*
 * Code-behind for a user control whose constructor only loads its XAML content through
 * InitializeComponent, with no logic of its own.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZenveTec.Settings;

namespace ZenveTec
{
    /// <summary>
    /// Interaction logic for LoadBackgroundPromptControl.xaml
    /// </summary>
    public partial class LoadBackgroundPromptControl : UserControl
    {
        public LoadBackgroundPromptControl()
        {
            InitializeComponent();
        }
    }
}
