/*
 * Code-behind for the K7GE initial-settings page; it only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Logique d'interaction pour InitialSettingsK7GEView.xaml
    /// </summary>
    public partial class InitialSettingsK7GEView : UserControl
    {
        public InitialSettingsK7GEView()
        {
            InitializeComponent();
        }
    }
}
