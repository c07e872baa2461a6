/*
 * Code-behind for the measurements and alarm confirmation popup; it only loads its layout from
 * XAML.
 */
namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    using System.Windows.Controls;

    /// <summary>
    /// MeasurementsAndAlarmConfirmationView.xaml 的互動邏輯
    /// </summary>
    public partial class MeasurementsAndAlarmConfirmationView : UserControl
    {
        public MeasurementsAndAlarmConfirmationView()
        {
            InitializeComponent();
        }
    }
}
