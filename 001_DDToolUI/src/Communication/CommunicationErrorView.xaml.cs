// Code-behind of CommunicationErrorView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    public partial class CommunicationErrorView : UserControl
    {
        public CommunicationErrorView()
        {
            InitializeComponent();
        }
    }
}
