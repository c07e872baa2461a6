/*
 * Code-behind for the threshold calculation screen; the constructor only loads its XAML, a grid
 * holding a border named mask. An edited threshold runs AlarmCountUpDownExecutedCommand.
 */
using System.Windows.Controls;
using System.Windows.Data;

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

        private void Thresholds_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            (this.DataContext as ThresholdCalculationViewModel)?.AlarmCountUpDownExecutedCommand.Execute(null);
        }
    }
}
