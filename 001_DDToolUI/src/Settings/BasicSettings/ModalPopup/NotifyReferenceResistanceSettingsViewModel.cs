/*
 * Backs a one-button notice popup: Msg holds the text to show and notifies bindings when set, and
 * OK closes the popup with the Ok reason for the caller to read.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;
using System.Windows;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class NotifyReferenceResistanceSettingsViewModel : PopupViewModelBase
    {
        private String msg = string.Empty;
        public NotifyReferenceResistanceSettingsViewModel() { }
        public String Msg
        {
            get => msg;
            set
            {
                SetProperty(ref msg, value);
                RaisePropertyChanged(nameof(Msg));
            }
        }
        private DelegateCommand? okCommand;
        /// <summary>
        /// Always enabled; the command is created on first access and then reused.
        /// </summary>
        public DelegateCommand OkCommand
            => okCommand ??= new DelegateCommand(
                () => { OnOkClicked(); },
                () => true);

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
