/*
 * The K6PM sensor settings page: the device's sensors, each opened in the detail popup
 * (DetailSettingSensorViewModel) for its thermal image and position registration. Read asks the
 * device which sensors have completed settings.
 */
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Page view model for the sensor list. CanForward mirrors the device's
    /// IsTriggerSettingsCompleted flag, which closing any sensor's detail popup sets, and Read is
    /// the only button handler with work to do.
    /// </summary>
    internal class SettingSensorViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly SharedInstanceContainer serviceContainer;
        private readonly IModalPopupService modalPopupService;
        private readonly Guid machineAndDeviceId;
        private readonly K6pm k6pm;

        internal event EventHandler? OnStateButtonCompletedChanged;

        public List<SensorInfo> Sensors => k6pm.DeviceInfoList;

        public bool CanForward => k6pm.IsTriggerSettingsCompleted;

        private DelegateCommand<SensorInfo>? openSensorCommand;
        public DelegateCommand<SensorInfo> OpenSensorCommand => openSensorCommand ??= new DelegateCommand<SensorInfo>(OnOpenSensor);

        internal SettingSensorViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            this.serviceContainer = serviceContainer;
            this.machineAndDeviceId = machineAndDeviceId;
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            // Looks the device up by machineAndDeviceId in the current project; the id must name
            // an existing K6PM device, since the cast throws for any other device type.
            k6pm = (K6pm)serviceContainer.GetItem<IProjectService>().Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.MonitoringDevice;
        }

        /// <summary>
        /// Sensors hands out the device's own list, so changes made to it elsewhere reach the view
        /// only through this notice.
        /// </summary>
        internal void Onloaded() => RaisePropertyChanged(nameof(Sensors));

        private void OnOpenSensor(SensorInfo sensor)
        {
            // The popup gets only the container and the device id, so the chosen sensor reaches it
            // through CurrentSensorNo, which must be set before the popup's view model is built.
            k6pm.CurrentSensorNo = sensor.No;
            var detail = new DetailSettingSensorViewModel(serviceContainer, machineAndDeviceId);
            // Whenever the popup closes, trigger settings count as completed, CanForward is
            // re-evaluated and the host is told to refresh its state button.
            detail.CloseRequested += (s, e) =>
            {
                k6pm.IsTriggerSettingsCompleted = true;
                RaisePropertyChanged(nameof(CanForward));
                OnStateButtonCompletedChanged?.Invoke(this, EventArgs.Empty);
            };
            modalPopupService.ShowModalPopup(this, detail);
        }

        public void SetDefaultValues() { }
        /// <summary>
        /// Runs ReadStatus inside the communicating dialog and applies the status only when no
        /// error occurred and an option came back; Sensors is re-announced either way.
        /// </summary>
        public async void OnReadClicked()
        {
            var response = await new CommunicationViewModel(serviceContainer, k6pm).ShowCommunicatingWith(
                cancelId => serviceContainer.GetItem<IK6pmCommunicationService>().ReadStatus(k6pm, cancelId));
            if (!response.IsAnyErrorOccured && response.Option is not null)
            {
                k6pm.RefleshSensorBasicSettingsStatus(response.Option);
            }
            RaisePropertyChanged(nameof(Sensors));
        }
        public void OnWriteClicked() { }
        public void PostExecuteOnGoHome() { }
        public void PostExecuteOnBack() { }
        public Task<bool> PreExecuteOnProgress() => Task.FromResult(true);
        public void PostExecuteOnProgress() { }
    }
}
