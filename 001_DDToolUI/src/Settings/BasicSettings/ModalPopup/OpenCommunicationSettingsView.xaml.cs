/*
 * Code-behind that only loads the view's XAML layout; no logic is kept here.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// OpenCommunicationSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class OpenCommunicationSettingsView : UserControl
    {
        public OpenCommunicationSettingsView()
        {
            InitializeComponent();
        }
    }
}
