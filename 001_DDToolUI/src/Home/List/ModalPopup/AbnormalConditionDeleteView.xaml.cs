/*
 * Code-behind for the delete-abnormal-condition popup; it only loads its XAML.
 */
using System.Windows.Controls;


namespace DDTool.UI.Home.List.ModalPopup
{
    public partial class AbnormalConditionDeleteView : UserControl
    {
        public AbnormalConditionDeleteView()
        {
            InitializeComponent();
        }
    }
}
