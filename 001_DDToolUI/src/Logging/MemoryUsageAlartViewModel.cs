/*
 * Backs the memory-usage popup with a single OK command that asks the popup host to close with
 * reason Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Logging
{
    internal class MemoryUsageAlartViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // The command is built lazily on first read and then cached, so every binding gets
                // the same instance. Its can-execute delegate always returns true, so OK is never
                // disabled.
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
