/*
 * Code-behind that only loads the XAML layout for the settings content area.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings;

/// <summary>
/// SettingsContentView.xaml の相互作用ロジック
/// </summary>
public partial class SettingsContentView : UserControl
{
    public SettingsContentView()
    {
        InitializeComponent();
    }
}
