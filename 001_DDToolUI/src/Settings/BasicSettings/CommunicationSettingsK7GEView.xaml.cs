// Code-behind of CommunicationSettingsK7GEView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    public partial class CommunicationSettingsK7GEView : UserControl
    {
        public CommunicationSettingsK7GEView()
        {
            InitializeComponent();
        }
    }
}
