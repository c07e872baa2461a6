/*
 * Code-behind for the rename-abnormal-condition popup; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Home.List.ModalPopup
{
    public partial class AbnormalConditionRenameView : UserControl
    {
        public AbnormalConditionRenameView()
        {
            InitializeComponent();
        }
    }
}
