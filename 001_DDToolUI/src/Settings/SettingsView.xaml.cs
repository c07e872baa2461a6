/*
 * Code-behind that only loads the XAML for the settings screen.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings;

/// <summary>
/// SettingsView.xaml の相互作用ロジック
/// </summary>
public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
