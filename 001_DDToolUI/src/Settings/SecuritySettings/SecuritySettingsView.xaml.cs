/*
 * Code-behind that only loads the XAML for the popup that switches the security function.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.SecuritySettings;

/// <summary>
/// SecuritySettingsView.xaml の相互作用ロジック
/// </summary>
public partial class SecuritySettingsView : UserControl
{
    public SecuritySettingsView()
    {
        InitializeComponent();
    }
}
