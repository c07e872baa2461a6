// Code-behind of MachineAndMonitoringDeviceListView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Home.List
{
    public partial class MachineAndMonitoringDeviceListView : UserControl
    {
        public MachineAndMonitoringDeviceListView()
        {
            InitializeComponent();
        }
    }
}
