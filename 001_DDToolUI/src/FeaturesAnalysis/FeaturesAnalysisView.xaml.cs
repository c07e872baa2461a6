// Code-behind of FeaturesAnalysisView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis
{
    public partial class FeaturesAnalysisView : UserControl
    {
        public FeaturesAnalysisView()
        {
            InitializeComponent();
        }
    }
}
