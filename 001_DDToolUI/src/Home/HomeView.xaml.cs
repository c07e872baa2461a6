// Code-behind of HomeView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Home
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
