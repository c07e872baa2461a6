/*
 * Code-behind for a user control that, on load, passes control to its SettingSensorViewModel by
 * calling Onloaded.
 */
using DDTool.Application.Common.Interface;
using DDTool.UI.Common;
using System.ComponentModel.Design;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Interaction logic for SettingSensorView.xaml
    /// </summary>
    public partial class SettingSensorView : UserControl
    {
        SettingSensorViewModel viewModel;
        public SettingSensorView()
        {
            
            InitializeComponent();
          
        }

        private void SettingSensorView_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast yields null when the DataContext is unset or of another type, so the
            // call is skipped instead of throwing.
            viewModel = DataContext as SettingSensorViewModel;

            if (viewModel != null)
            {
                viewModel.Onloaded();
            }
        }
    }
}
