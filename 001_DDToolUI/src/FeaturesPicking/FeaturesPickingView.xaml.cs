// Code-behind of FeaturesPickingView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.FeaturesPicking
{
    public partial class FeaturesPickingView : UserControl
    {
        public FeaturesPickingView()
        {
            InitializeComponent();
        }
    }
}
