/*
 * Code-behind for a settings view that only loads its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK6CMView.xaml the interaction logic
    /// </summary>
    public partial class InitialSettingsK6CMView : UserControl
    {
        public InitialSettingsK6CMView()
        {
            InitializeComponent();
        }
    }
}
