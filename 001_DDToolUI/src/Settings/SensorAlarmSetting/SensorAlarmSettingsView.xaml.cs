// Code-behind of SensorAlarmSettingsView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Settings.SensorAlarmSetting
{
    public partial class SensorAlarmSettingsView : UserControl
    {
        public SensorAlarmSettingsView()
        {
            InitializeComponent();
        }
    }
}
