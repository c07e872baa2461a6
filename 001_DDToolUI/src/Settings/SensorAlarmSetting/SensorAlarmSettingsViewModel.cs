/*
 * The K6PM alarm settings pages. The first lists the device's sensors; the chosen sensor becomes
 * the device's CurrentSensorNo when the user goes forward. The detail page reads and writes that
 * sensor's caution thresholds through IK6pmCommunicationService; a written sensor counts as one
 * with completed alarm settings.
 */
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Communication;

namespace DDTool.UI.Settings.SensorAlarmSetting
{
    /// <summary>
    /// List page: picking a sensor through OpenThresholdsCommand or SelectedSensor enables Forward,
    /// and PreExecuteOnProgress hands the choice to the device before the detail page opens.
    /// </summary>
    internal class SensorAlarmSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly K6pm k6pm;
        private SensorInfo? selectedSensor;

        /// <summary>Raised when the user opens a sensor's thresholds, so the host goes one page on.</summary>
        internal event EventHandler? OnClickHyperLinkSetting;
        internal event EventHandler? OnStateButtonCompletedChanged;

        public List<SensorInfo> Sensors => k6pm.DeviceInfoList;

        public SensorInfo? SelectedSensor
        {
            get => selectedSensor;
            set
            {
                // OnStateButtonCompletedChanged fires after every set, whether or not SetProperty
                // saw a change, so the host re-checks CanForward each time.
                SetProperty(ref selectedSensor, value);
                OnStateButtonCompletedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private DelegateCommand<SensorInfo>? openThresholdsCommand;
        public DelegateCommand<SensorInfo> OpenThresholdsCommand => openThresholdsCommand ??= new DelegateCommand<SensorInfo>(sensor =>
        {
            // Sets the selection and the device's sensor number before raising the event, so the
            // detail page that follows already sees this sensor.
            SelectedSensor = sensor;
            k6pm.CurrentSensorNo = sensor.No;
            OnClickHyperLinkSetting?.Invoke(this, EventArgs.Empty);
        });

        public bool CanForward => SelectedSensor is not null;

        internal SensorAlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            k6pm = (K6pm)serviceContainer.GetItem<IProjectService>().Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.MonitoringDevice;
        }

        public void SetDefaultValues() { }
        /// <summary>
        /// Read only re-announces Sensors; this page sends nothing to the device.
        /// </summary>
        public void OnReadClicked() => RaisePropertyChanged(nameof(Sensors));
        public void OnWriteClicked() { }
        public void PostExecuteOnGoHome() { }
        public void PostExecuteOnBack() { }

        public Task<bool> PreExecuteOnProgress()
        {
            // Returning false keeps the host on this page while no sensor is chosen; otherwise the
            // selection is copied to CurrentSensorNo, the number the detail page records after a
            // successful write.
            if (SelectedSensor is null) return Task.FromResult(false);
            k6pm.CurrentSensorNo = SelectedSensor.No;
            return Task.FromResult(true);
        }

        public void PostExecuteOnProgress() { }
    }

    /// <summary>
    /// Detail page for one sensor: Threshold stays null until a Read succeeds, and CanForward and
    /// CanWrite both follow it.
    /// </summary>
    internal class DetailSensorAlarmSettingsViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly K6pm k6pm;
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        private readonly CommunicationViewModel communicationViewModel;
        private SensorCautionThreshold? threshold;

        public SensorCautionThreshold? Threshold
        {
            get => threshold;
            private set => SetProperty(ref threshold, value);
        }

        public bool CanForward => Threshold is not null;

        /// <summary>The page object asks this for both pages: only the detail page writes, once its thresholds are read.</summary>
        public bool CanWrite => Threshold is not null;

        internal DetailSensorAlarmSettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            k6pm = (K6pm)serviceContainer.GetItem<IProjectService>().Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.MonitoringDevice;
            k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            // One communication view model serves both Read and Write on this page.
            communicationViewModel = new CommunicationViewModel(serviceContainer, k6pm);
        }

        public void SetDefaultValues() { }

        public async void OnReadClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(cancelId => k6pmCommunicationService.ReadThreshold(k6pm, cancelId));
            // On error the previous Threshold is kept; on success it takes the response's option,
            // which may itself be null.
            if (!results.IsAnyErrorOccured) Threshold = results.Option;
        }

        public async void OnWriteClicked()
        {
            if (Threshold is null) return;
            var results = await communicationViewModel.ShowCommunicatingWith(cancelId => k6pmCommunicationService.WriteThreshold(Threshold, k6pm, cancelId));
            // The flag follows the outcome of the latest write, so a failed write clears it even
            // after earlier sensors were written successfully.
            k6pm.IsAlarmSettingsCompleted = !results.IsAnyErrorOccured;
            // The sensor number is added only once, so ListSensorSettingAlarmCompleted holds no
            // duplicates; a failed write leaves an earlier entry in place.
            if (k6pm.IsAlarmSettingsCompleted && !k6pm.ListSensorSettingAlarmCompleted.Contains(k6pm.CurrentSensorNo))
            {
                k6pm.ListSensorSettingAlarmCompleted.Add(k6pm.CurrentSensorNo);
            }
        }

        public void PostExecuteOnGoHome() { }
        /// <summary>
        /// Clearing Threshold on Back makes the page start empty next time, with Forward and Write
        /// disabled until the next Read.
        /// </summary>
        public void PostExecuteOnBack() => Threshold = null;
        public Task<bool> PreExecuteOnProgress() => Task.FromResult(true);
        public void PostExecuteOnProgress() { }
    }
}
