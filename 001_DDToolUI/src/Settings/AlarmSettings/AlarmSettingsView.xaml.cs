/*
 * Creates the alarm settings view by loading its XAML through InitializeComponent. An edited
 * threshold runs the view model's OnValueChangedCommand.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace DDTool.UI.Settings.AlarmSettings;

public partial class AlarmSettingsView : UserControl
{
    public AlarmSettingsView()
    {
        InitializeComponent();
    }

    private void Thresholds_SourceUpdated(object sender, DataTransferEventArgs e)
    {
        (DataContext as AlarmSettingsViewModel)?.OnValueChangedCommand.Execute(null);
    }
}
