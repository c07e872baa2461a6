// Code-behind of FeaturesAnalysisView; the view is shown for its view model through a DataTemplate.
// A feature chosen or left out shows the threshold calculation's results again.
using System.Windows.Controls;
using System.Windows.Data;

namespace DDTool.UI.FeaturesAnalysis
{
    public partial class FeaturesAnalysisView : UserControl
    {
        public FeaturesAnalysisView()
        {
            InitializeComponent();
        }

        private void Results_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            (DataContext as FeaturesAnalysisViewModel)?.Refresh();
        }
    }
}
