/*
 * Code-behind for the add-machine popup; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Home.List.ModalPopup
{
    public partial class MachineAndMonitoringDeviceAddView : UserControl
    {
        public MachineAndMonitoringDeviceAddView()
        {
            InitializeComponent();
        }
    }
}
