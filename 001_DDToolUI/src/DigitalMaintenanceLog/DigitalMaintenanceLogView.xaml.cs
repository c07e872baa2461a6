// Code-behind of DigitalMaintenanceLogView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.DigitalMaintenanceLog
{
    public partial class DigitalMaintenanceLogView : UserControl
    {
        public DigitalMaintenanceLogView()
        {
            InitializeComponent();
        }
    }
}
