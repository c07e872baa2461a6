/*
 * Gives the data-file notice popup one OK command. Pressing it raises a close request with
 * CloseReasons.Ok through the PopupViewModelBase base class.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging.ModalPopup
{
    internal class LoggingDataFilePrecautionViewModel : PopupViewModelBase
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
        /// <summary>
        /// Ok is the only close reason this view model raises, because it offers no cancel or other
        /// command.
        /// </summary>
        void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
