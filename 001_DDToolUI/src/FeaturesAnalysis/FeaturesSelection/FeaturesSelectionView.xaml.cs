/*
 * Code-behind for the features selection screen; the constructor loads its XAML with two check
 * boxes and a border named mask.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.FeaturesSelection
{
    /// <summary>
    /// FeaturesSelectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class FeaturesSelectionView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FeaturesSelectionView()
        {
            this.InitializeComponent();
        }
    }
}
