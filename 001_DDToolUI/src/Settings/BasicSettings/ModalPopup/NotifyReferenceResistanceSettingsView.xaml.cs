/*
 * Code-behind that only loads the view's XAML layout through InitializeComponent and holds no
 * behaviour of its own.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// NotifyReferenceResistanceSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class NotifyReferenceResistanceSettingsView : UserControl
    {
        public NotifyReferenceResistanceSettingsView()
        {
            InitializeComponent();
        }
    }
}
