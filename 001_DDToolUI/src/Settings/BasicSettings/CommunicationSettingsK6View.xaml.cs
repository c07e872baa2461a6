/*
 * Code-behind for the settings view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
  public partial class CommunicationSettingsK6View : UserControl
  {
    public CommunicationSettingsK6View()
    {
      InitializeComponent();
    }
  }
}
