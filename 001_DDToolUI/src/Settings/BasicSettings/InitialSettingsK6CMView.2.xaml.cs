/*
 * Code-behind for the K6CM initial-settings page; it holds no logic beyond loading its XAML layout
 * through InitializeComponent.
 */
using DDTool.UI.Settings.BasicSettings;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Logique d'interaction pour InitialSettingsK6CMView.xaml
    /// </summary>
    public partial class InitialSettingsK6CMView : UserControl
    {
        public InitialSettingsK6CMView()
        {
            InitializeComponent();
        }
    }
}
