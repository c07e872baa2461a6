/*
 * Code-behind for the K6PM initial-settings page; it only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Logique d'interaction pour InitialSettingsK6PMView.xaml
    /// </summary>
    public partial class InitialSettingsK6PMView : UserControl
    {
        public InitialSettingsK6PMView()
        {
            InitializeComponent();
        }
    }
}
