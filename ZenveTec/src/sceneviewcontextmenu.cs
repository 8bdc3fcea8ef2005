/*
 * Creates the scene view's context menu from its XAML markup.
 */
namespace ZenveTec
{
    public partial class SceneViewContextMenu : System.Windows.Controls.ContextMenu
    {
        public SceneViewContextMenu()
        {
            this.InitializeComponent();
        }
    }
}
