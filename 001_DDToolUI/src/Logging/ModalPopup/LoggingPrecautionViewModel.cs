/*
 * Supplies the logging notice popup with one OK command. Pressing it raises a close request with
 * reason Ok through the base class.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging.ModalPopup
{
    internal class LoggingPrecautionViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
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
            // Ok is the only reason this popup can report when it closes, because there is no
            // other command.
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
