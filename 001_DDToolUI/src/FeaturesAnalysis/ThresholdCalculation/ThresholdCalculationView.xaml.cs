/*
 * Code-behind for the threshold calculation screen; the constructor only loads its XAML, a grid
 * holding a border named mask.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ThresholdCalculation
{
    /// <summary>
    /// ThersholdCalculationView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThresholdCalculationView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ThresholdCalculationView()
        {
            this.InitializeComponent();
        }
    }
}
