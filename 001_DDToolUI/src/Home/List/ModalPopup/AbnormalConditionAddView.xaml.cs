/*
 * Code-behind for the add-abnormal-condition popup; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Home.List.ModalPopup
{
    public partial class AbnormalConditionAddView : UserControl
    {
        public AbnormalConditionAddView()
        {
            InitializeComponent();
        }
    }
}
