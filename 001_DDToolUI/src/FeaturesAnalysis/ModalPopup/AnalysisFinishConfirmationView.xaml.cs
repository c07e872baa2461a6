/*
 * Code-behind for the analysis-finished popup, whose constructor only loads its XAML, an empty
 * grid.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// 解析完了確認
    /// </summary>
    public partial class AnalysisFinishConfirmationView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalysisFinishConfirmationView()
        {
            InitializeComponent();
        }
    }
}
