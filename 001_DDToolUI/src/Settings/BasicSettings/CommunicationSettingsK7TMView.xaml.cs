// Code-behind of CommunicationSettingsK7TMView; the view is shown for its view model through a DataTemplate.
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    public partial class CommunicationSettingsK7TMView : UserControl
    {
        public CommunicationSettingsK7TMView()
        {
            InitializeComponent();
        }
    }
}
