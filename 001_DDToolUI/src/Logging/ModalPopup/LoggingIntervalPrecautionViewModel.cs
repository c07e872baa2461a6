/*
 * Drives the logging-interval notice popup with a single OK command that closes the popup with
 * reason Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging.ModalPopup
{
    internal class LoggingIntervalPrecautionViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // The null check means the command is created once, on the first get, and the same
                // object is returned after that. The second lambda keeps the command always
                // executable.
                if (okCommand == null)
                {
                    this.okCommand = new DelegateCommand(
                        () => this.OnOkClicked(),
                        () => { return true; }
                        );
                }
                return this.okCommand;
            }
        }
        void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
