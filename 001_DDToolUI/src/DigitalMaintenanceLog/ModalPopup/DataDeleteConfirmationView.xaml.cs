/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout, an empty Grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.DigitalMaintenanceLog.ModalPopup
{
    /// <summary>
    /// DataDeleteConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class DataDeleteConfirmationView : UserControl
    {
        public DataDeleteConfirmationView()
        {
            InitializeComponent();
        }
    }
}
