/*
 * Code-behind for the K7 communication settings view; it only loads its XAML layout and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Interaction logic for CommunicationSettingsK7View.xaml
    /// </summary>
    public partial class CommunicationSettingsK7View : UserControl
    {
        public CommunicationSettingsK7View()
        {
            InitializeComponent();
        }
    }
}
