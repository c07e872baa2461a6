/*
 * Backs a confirmation popup whose OK and Cancel buttons close it with the matching close reason,
 * which the caller reads to decide whether to go ahead. The settings page passed at construction
 * and the model assigned afterwards travel with it for the view or caller to read.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Windows;
using Models = DDTool.Domain.MonitoringDevice.Models;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class SettingsChangeConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand? cancelCommand;
        private DelegateCommand? okCommand;

        public BasicSettingsPages SettingsPage { get; set; }

        /// <summary>
        /// Not set by the constructor; it holds the enum's default value until assigned.
        /// </summary>
        public Models ModelDevice { get; set; }

        internal SettingsChangeConfirmationViewModel(BasicSettingsPages settingsPage)
        {
            SettingsPage = settingsPage;
        }

        /// <summary>
        /// Both buttons are always enabled, and each command is created on first access and then
        /// reused.
        /// </summary>
        public DelegateCommand CancelCommand
            => cancelCommand ??= new DelegateCommand(
                () => { OnCancelClicked(); },
                () => true);

        public DelegateCommand OkCommand
            => okCommand ??= new DelegateCommand(
                () => { OnOkClicked(); },
                () => true);

        private void OnCancelClicked()
        {
            RaiseCloseRequest(CloseReasons.Cancel);
        }

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
