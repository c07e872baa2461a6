/*
 * Code-behind that only loads the view's XAML layout through InitializeComponent; it holds no
 * logic.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// SettingsChangeConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsChangeConfirmationView : UserControl
    {
        public SettingsChangeConfirmationView()
        {
            InitializeComponent();
        }
    }
}
