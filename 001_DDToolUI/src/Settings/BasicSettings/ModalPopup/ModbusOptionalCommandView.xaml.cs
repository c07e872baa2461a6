/*
 * Code-behind for the optional fieldbus command view. After loading, it gives its view model a
 * FocusCommand that moves keyboard focus to this view.
 */
namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    using DDTool.UI.Common.Binding;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ModbusOptionalCommandView.xaml 的互動邏輯
    /// </summary>
    public partial class ModbusOptionalCommandView : UserControl
    {
        public ModbusOptionalCommandView()
        {
            InitializeComponent();
            this.Loaded += (s, e) =>
            {
                // If the DataContext is not this view model when Loaded fires, no FocusCommand is
                // set.
                if (this.DataContext is ModbusOptionalCommandViewModel viewModel)
                {
                    viewModel.FocusCommand = new DelegateCommand(
                        () => ExecuteFocus(),
                        () => true
                    );
                }
            };
        }

        private void ExecuteFocus()
        {
            // Focusable is set first because Focus has no effect on an element that cannot take
            // focus.
            Focusable = true;
            Focus();
        }
    }
}
