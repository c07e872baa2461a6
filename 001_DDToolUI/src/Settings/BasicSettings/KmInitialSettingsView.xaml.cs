/*
 * Code-behind for the K-M initial settings view; it only loads its markup.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// View class raised from KmInitialSettingsViewModel
    /// </summary>
    public partial class KmInitialSettingsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public KmInitialSettingsView()
        {
            // Builds the elements defined in the markup.
            InitializeComponent();
        }
    }
}
