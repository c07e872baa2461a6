/*
 * Code-behind for an empty user control that, once loaded, calls Onloaded on its
 * DetailSettingSensorViewModel data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    #region "DetailSettingSensorView"

    /// <summary>
    /// Interaction logic for DetailSettingSensorView.xaml
    /// </summary>
    public partial class DetailSettingSensorView : UserControl
    {
        #region "constructor

        public DetailSettingSensorView()
        {
            InitializeComponent();
        }
        #endregion "constructor

        /// <summary>
        /// Does nothing when the DataContext is null or of another type.
        /// </summary>
        private void DetailSettingSensorView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is DetailSettingSensorViewModel vm)
            {
                vm.Onloaded();
            }
        }
    }
    #endregion "DetailSettingSensorView"
}
