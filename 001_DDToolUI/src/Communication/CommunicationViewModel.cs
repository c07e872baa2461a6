/*
 * Runs a device communication for a settings or data page and shows its progress: the
 * "communicating" wait popup with its cancel button while the communication runs, then the
 * result notification when it failed. GetMachineConditionData runs the device's log capture
 * sequence (prepare, start, wait for the buffer with the collecting popup, read every record,
 * stop; a failed or cancelled wait stops the log too) and hands back one list of samples per feature with the capture time.
 */
using DDTool.Application.Communication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class CommunicationViewModel
    {
        private readonly IModbusCommunicationService modbusCommunicationService;
        private readonly IModalPopupService modalPopupService;
        private readonly CommunicationService communicationService;
        private readonly SharedInstanceContainer serviceContainer;
        private readonly IMonitoringDevice monitoringDevice;

        internal CommunicationViewModel(SharedInstanceContainer serviceContainer, IMonitoringDevice monitoringDevice)
        {
            this.serviceContainer = serviceContainer;
            this.monitoringDevice = monitoringDevice;
            modbusCommunicationService = serviceContainer.GetItem<IModbusCommunicationService>();
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            communicationService = new CommunicationService(serviceContainer.GetItem<IUserInteractionService>());
        }

        /// <summary>
        /// Shows the wait popup, runs the communication with a new cancel id and notifies a failure,
        /// and a success too when needCompleteNotification is set; okAction runs after the
        /// notification's OK, or at once after a success that is not notified.
        /// </summary>
        internal async Task<T> ShowCommunicatingWith<T>(Func<Guid, Task<T>> communication, Action? okAction = null, bool needCompleteNotification = false) where T : CommunicationResults
        {
            var cancelId = Guid.NewGuid();
            communicationService.ShowCommunicating(() => modbusCommunicationService.Cancel(cancelId));
            var results = await communication(cancelId);
            communicationService.ShowCommunicationResult(results, needCompleteNotification, okAction);
            if (results.IsSucceeded && !needCompleteNotification) okAction?.Invoke();
            return results;
        }

        internal async Task<(List<List<short>>? data, DateTime? captureDateTime)> GetMachineConditionData(IReadOnlyDictionary<int, int> channelIndexes, LogTypes logType)
        {
            ICommunicationService service = serviceContainer.GetItem<IK7ddCommunicationService>();
            var ipAddress = monitoringDevice.IpAddress;
            var unitId = monitoringDevice is IModbusRtuSlave slave ? (byte)slave.SlaveAddress.Value : (byte)1;
            var cancelId = Guid.NewGuid();

            var started = await ShowCommunicatingWith(async id =>
            {
                cancelId = id;
                var prepared = await service.PrepareForLogCapture(ipAddress, unitId, logType, id);
                return prepared.IsAnyErrorOccured ? prepared : await service.StartDeviceLog(ipAddress, unitId, logType, id);
            });
            if (started.IsAnyErrorOccured) return (null, null);

            // The collecting popup ends the wait early (read what is recorded) or cancels it.
            var collecting = new MachineConditionDataCollectingViewModel(logType);
            collecting.CloseRequested += (s, e) =>
            {
                if (e?.CloseReason == CloseReasons.Ignore) service.FinishWaitLogProcess();
                else if (e?.CloseReason == CloseReasons.Cancel) service.CancelRepetitionProcess(cancelId);
            };
            modalPopupService.ShowModalPopup(this, collecting);
            var waited = await service.WaitLogBufferFull(ipAddress, unitId, cancelId);
            modalPopupService.ClearModalPopup();
            var captureDateTime = DateTime.Now;

            var deviceStatus = waited.Option.Item2 as IDeviceStatus;
            if (deviceStatus is not null || waited.IsAnyErrorOccured || waited.IsCanceled)
            {
                // The device would otherwise go on logging.
                await service.StopDeviceLog(ipAddress, unitId, Guid.NewGuid());
                if (deviceStatus is not null) modalPopupService.ShowModalPopup(this, new DeviceStatusErrorViewModel(deviceStatus));
                else communicationService.ShowCommunicationResult(waited, false);
                return (null, null);
            }

            var model = new SequentialReadModel(channelIndexes);
            var read = await ShowCommunicatingWith(async id =>
            {
                CommunicationResults results;
                do
                {
                    results = await service.ReadMachineConditionData(model, ipAddress, unitId, logType, id);
                }
                while (service.CanRepeatReadingDeviceLog(results, model) && model.DoneCount < model.TotalCount);
                await service.StopDeviceLog(ipAddress, unitId, id);
                return results;
            });
            if (read.IsAnyErrorOccured) return (null, null);

            return (model.Data.Values.ToList(), captureDateTime);
        }
    }
}
