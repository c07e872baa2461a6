/*
 * Popup view model shown while machine condition or trigger data is collected. Both buttons and
 * the Close method end in a close request to the popup host, told apart by reason. Finish-and-read
 * sends Ignore, cancel sends Cancel, and Close sends no arguments at all. The two commands are
 * created on first access, reused, and can always execute.
 */
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class MachineConditionDataCollectingViewModel : PopupViewModelBase
    {
        public bool IsForTriggerData { get; }

        private DelegateCommand? finishAndReadCommand;
        public DelegateCommand FinishAndReadCommand
        {
            get
            {
                finishAndReadCommand ??= new DelegateCommand(
                    () =>
                    {
                        OnFinishAndReadClicked();
                    },
                    () => { return true; });
                return finishAndReadCommand;
            }
        }

        private DelegateCommand? cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                cancelCommand ??= new DelegateCommand(
                    () =>
                    {
                        OnCancelClicked();
                    },
                    () => { return true; });
                return cancelCommand;
            }
        }

        internal MachineConditionDataCollectingViewModel(LogTypes logType)
        {
            // Only the Trigger log type sets this flag; every other log type counts as machine
            // condition data.
            IsForTriggerData = logType == LogTypes.Trigger;
        }

        internal void Close()
        {
            // Raises the close request with null event arguments, so handlers receive no reason.
            RaiseCloseRequest();
        }

        private void OnFinishAndReadClicked()
        {
            RaiseCloseRequest(CloseReasons.Ignore);
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest(CloseReasons.Cancel);
        }
    }
}
