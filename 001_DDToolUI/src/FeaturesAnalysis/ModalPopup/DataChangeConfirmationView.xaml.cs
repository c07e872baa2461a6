/*
 * Code-behind for the data-change confirmation popup; the constructor only loads its XAML, an
 * empty grid.
 */
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// データ変更確認
    /// </summary>
    public partial class DataChangeConfirmationView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataChangeConfirmationView()
        {
            InitializeComponent();
        }
    }
}
