/*
 * Code-behind for the K7DD initial-settings page; it only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Logique d'interaction pour InitialSettingsK7DDView.xaml
    /// </summary>
    public partial class InitialSettingsK7DDView : UserControl
    {
        public InitialSettingsK7DDView()
        {
            InitializeComponent();
        }
    }
}
