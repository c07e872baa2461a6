// Code-behind of SoftwareInformationView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Menu
{
    public partial class SoftwareInformationView : UserControl
    {
        public SoftwareInformationView()
        {
            InitializeComponent();
        }
    }
}
