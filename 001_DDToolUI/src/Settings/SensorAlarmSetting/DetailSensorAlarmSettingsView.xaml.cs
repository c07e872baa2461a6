// Code-behind of DetailSensorAlarmSettingsView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Settings.SensorAlarmSetting
{
    public partial class DetailSensorAlarmSettingsView : UserControl
    {
        public DetailSensorAlarmSettingsView()
        {
            InitializeComponent();
        }
    }
}
