// Code-behind of CommunicationNGView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    public partial class CommunicationNGView : UserControl
    {
        public CommunicationNGView()
        {
            InitializeComponent();
        }
    }
}
