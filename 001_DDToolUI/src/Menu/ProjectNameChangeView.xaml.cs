// Code-behind of ProjectNameChangeView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Menu
{
    public partial class ProjectNameChangeView : UserControl
    {
        public ProjectNameChangeView()
        {
            InitializeComponent();
        }
    }
}
