/*
 * Popup view model that shows a device status error. It reads the error text once, when it is
 * constructed from the device status. Its OK command asks the popup host to close with the Ok
 * reason.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class DeviceStatusErrorViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand
        {
            get
            {
                // Created on first access and reused afterwards; it can always execute.
                okCommand ??= new DelegateCommand(
                    () =>
                    {
                        OnOkClicked();
                    },
                    () => { return true; });
                return okCommand;
            }
        }

        public string ErrorText { get; } = string.Empty;

        internal DeviceStatusErrorViewModel(DDTool.Domain.MonitoringDevice.IDeviceStatus deviceStatus)
        {
            ErrorText = deviceStatus.GetErrorText();
        }

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
