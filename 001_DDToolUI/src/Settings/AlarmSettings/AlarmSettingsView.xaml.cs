/*
 * Creates the alarm settings view by loading its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

public partial class AlarmSettingsView : UserControl
{
    public AlarmSettingsView()
    {
        InitializeComponent();
    }
}
