/*
 * Code-behind for the Ethernet device communication settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
	/// <summary>
	/// CommunicationSettingsViewForEthernetDevice.xaml の相互作用ロジック
	/// </summary>
	public partial class CommunicationSettingsViewForEthernetDevice : UserControl
	{
		public CommunicationSettingsViewForEthernetDevice()
		{
			InitializeComponent();
		}
	}
}
