// Code-behind of DeviceStatusErrorView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    public partial class DeviceStatusErrorView : UserControl
    {
        public DeviceStatusErrorView()
        {
            InitializeComponent();
        }
    }
}
