// Code-behind of AlarmSettingsK6CMView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings
{
    public partial class AlarmSettingsK6CMView : UserControl
    {
        public AlarmSettingsK6CMView()
        {
            InitializeComponent();
        }
    }
}
