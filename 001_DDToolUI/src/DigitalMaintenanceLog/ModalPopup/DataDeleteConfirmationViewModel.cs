/*
 * Asks whether a maintenance log entry is to be deleted: OK closes with Ok, Cancel with Cancel.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.DigitalMaintenanceLog.ModalPopup
{
    internal class DataDeleteConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Ok));

        private DelegateCommand? cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Cancel));
    }
}
