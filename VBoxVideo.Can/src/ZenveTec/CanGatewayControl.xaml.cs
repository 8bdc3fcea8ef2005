using System.Windows.Controls;

namespace ZenveTec
{
    /// <summary>
    /// The CAN gateway column of <see cref="CanBusControl"/>; only loads its markup.
    /// </summary>
    public partial class CanGatewayControl : UserControl
    {
        public CanGatewayControl()
        {
            InitializeComponent();
        }
    }
}
