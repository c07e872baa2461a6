// Code-behind of LoggingView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Logging
{
    public partial class LoggingView : UserControl
    {
        public LoggingView()
        {
            InitializeComponent();
        }
    }
}
