/*
 * The home screen: the list of machines with their monitoring devices, adding and duplicating a
 * machine with its device, and the screens and popups the list's buttons open. Abnormal condition and security popups are shown here
 * (the security popup again after each read or write result); renaming and deleting a
 * machine go through IUserInteractionService; the K7TM log is read from the device into a CSV file
 * in the machine's folder. The screen requests (settings, analysis, logging, maintenance log) are
 * passed on to the host with the id as sender.
 */
using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.Properties;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Home.List;
using DDTool.UI.Home.List.ModalPopup;
using DDTool.UI.Settings.SecuritySettings;

namespace DDTool.UI.Home
{
    /// <summary>
    /// Receives the home list's clicks, opens a popup or dialog for each, and forwards screen
    /// requests to the host; all services come from the one shared container given to the
    /// constructor.
    /// </summary>
    internal class HomeViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// Kept because the popups built here each take the container and fetch their own services
        /// from it.
        /// </summary>
        private readonly SharedInstanceContainer serviceContainer;
        private readonly IProjectService projectService;
        private readonly IModalPopupService modalPopupService;
        private readonly IUserInteractionService userInteractionService;
        private readonly IMachineService machineService;
        private readonly IMachineAndMonitoringDevicesService machineAndMonitoringDevicesService;

        internal event EventHandler? BasicSettingsViewRequest;
        internal event EventHandler? AlarmSettingsViewRequest;
        /// <summary>
        /// Unlike the other requests, this one carries a string argument, passed on unchanged from
        /// the list.
        /// </summary>
        internal event EventHandler<string>? AnalysisViewRequest;
        internal event EventHandler? LoggingViewRequest;
        internal event EventHandler? DigitalMaintenanceLogViewRequest;

        public MachineAndMonitoringDeviceListViewModel ListViewModel { get; }

        private DelegateCommand? addMachineClickedCommand;
        /// <summary>
        /// Disabled once the device count is at its maximum.
        /// </summary>
        public DelegateCommand AddMachineClickedCommand => addMachineClickedCommand ??= new DelegateCommand(
            () => ShowPopup(new MachineAndMonitoringDeviceAddViewModel(serviceContainer)),
            () => !machineAndMonitoringDevicesService.IsMaxDevice());

        private DelegateCommand<Guid>? duplicateMachineClickedCommand;
        /// <summary>
        /// The command parameter is the entry to copy; the enable check ignores it and uses only
        /// the maximum-count rule.
        /// </summary>
        public DelegateCommand<Guid> DuplicateMachineClickedCommand => duplicateMachineClickedCommand ??= new DelegateCommand<Guid>(
            machineAndDeviceId => ShowPopup(new MachineAndMonitoringDeviceAddViewModel(serviceContainer, machineAndDeviceId)),
            machineAndDeviceId => !machineAndMonitoringDevicesService.IsMaxDevice());

        private DelegateCommand? loggingClickedCommand;
        /// <summary>
        /// Enabled only when at least one device has completed basic settings, so an empty project
        /// leaves logging disabled.
        /// </summary>
        public DelegateCommand LoggingClickedCommand => loggingClickedCommand ??= new DelegateCommand(
            () => LoggingViewRequest?.Invoke(this, EventArgs.Empty),
            () => projectService.Project.MachineAndMonitoringDevices.Items.Any(x => x.MonitoringDevice.IsBasicSettingsCompleted));

        private DelegateCommand<Guid>? digitalMaintenanceLogClickedCommand;
        /// <summary>
        /// The entry id travels as the event's sender, with empty event args.
        /// </summary>
        public DelegateCommand<Guid> DigitalMaintenanceLogClickedCommand => digitalMaintenanceLogClickedCommand ??= new DelegateCommand<Guid>(
            machineAndDeviceId => DigitalMaintenanceLogViewRequest?.Invoke(machineAndDeviceId, EventArgs.Empty));

        internal HomeViewModel(SharedInstanceContainer serviceContainer)
        {
            this.serviceContainer = serviceContainer;
            projectService = serviceContainer.GetItem<IProjectService>();
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            userInteractionService = serviceContainer.GetItem<IUserInteractionService>();
            machineService = serviceContainer.GetItem<IMachineService>();
            machineAndMonitoringDevicesService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();

            // The list raises the button events; the handlers below turn each into a popup, a
            // dialog or a request to the host.
            ListViewModel = new MachineAndMonitoringDeviceListViewModel(serviceContainer);
            // These three requests are re-raised with the list's sender and args unchanged, so the
            // host gets the entry id the list supplied.
            ListViewModel.BasicSettingsViewRequest += (s, e) => BasicSettingsViewRequest?.Invoke(s, e);
            ListViewModel.AlarmSettingsViewRequest += (s, e) => AlarmSettingsViewRequest?.Invoke(s, e);
            ListViewModel.AnalysisViewRequested += (s, e) => AnalysisViewRequest?.Invoke(s, e);
            // For this event the sender is the entry id, boxed as a Guid.
            ListViewModel.AddAbnormalConditionClicked += (s, e) => ShowPopup(new AbnormalConditionAddViewModel(serviceContainer, (Guid)s!));
            ListViewModel.RenameAbnormalConditionClicked += (s, e) =>
            {
                // Here the sender is a pair: the machine id first, then the abnormal condition id.
                var (machineId, abnormalId) = (Tuple<Guid, Guid>)s!;
                ShowPopup(new AbnormalConditionRenameViewModel(serviceContainer, machineId, abnormalId));
            };
            ListViewModel.DeleteAbnormalConditionClicked += (s, e) =>
            {
                var (machineId, abnormalId) = (Tuple<Guid, Guid>)s!;
                ShowPopup(new AbnormalConditionDeleteViewModel(serviceContainer, machineId, abnormalId));
            };
            ListViewModel.SecuritySettingsClicked += (s, e) =>
            {
                // Only password-protectable devices have security settings; for any other device,
                // or an unknown id, nothing opens.
                if (GetDevice((Guid)s!) is PasswordProtectableDevice device)
                {
                    var securitySettings = new SecuritySettingsViewModel(serviceContainer, device);
                    // A re-show goes straight to the popup service rather than through ShowPopup,
                    // because the instance already has its CloseRequested handler; adding it again
                    // would refresh the list once more on every close.
                    securitySettings.RequestToShowAgain += (sender, args) => modalPopupService.ShowModalPopup(this, securitySettings);
                    ShowPopup(securitySettings);
                }
            };
            ListViewModel.ChangeMachineNameClicked += (s, e) => OnChangeMachineName((Guid)s!);
            ListViewModel.DeleteMachineClicked += (s, e) => OnDeleteMachine((Guid)s!);
            ListViewModel.K7tmReadLogDataClicked += (s, e) => OnReadK7tmLog((Guid)s!);
        }

        /// <summary>
        /// Null when the project has no entry with this id.
        /// </summary>
        private IMonitoringDevice? GetDevice(Guid machineAndDeviceId) => projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;

        private void ShowPopup(PopupViewModelBase popup)
        {
            // Runs on every close, whether OK or Cancel, so the list shows whatever the popup
            // changed.
            popup.CloseRequested += (s, e) => ListViewModel.RaisePropertyChanged();
            modalPopupService.ShowModalPopup(this, popup);
        }

        private void OnChangeMachineName(Guid machineId)
        {
            // The first delegate checks whether a typed name is allowed for this machine; the
            // second applies the accepted name and refreshes the list.
            userInteractionService.RequestForInput(Resources.ChangeMachineName, Resources.MachineName,
                new InputTextInfo(Resources.MachineName, 32, false),
                newName => machineService.CanChangeMachineName(machineId, newName),
                newName =>
                {
                    machineService.ChangeMachineName(machineId, newName);
                    ListViewModel.RaisePropertyChanged();
                });
        }

        private void OnDeleteMachine(Guid machineAndDeviceId)
        {
            // Only the confirming answer deletes the entry and refreshes the list; the other
            // answer does nothing.
            userInteractionService.Ask(Resources.DeleteMachineAndMonitoringDevice, Resources.DeleteMachineAndMonitoringDevice,
                () =>
                {
                    machineAndMonitoringDevicesService.DeleteItem(machineAndDeviceId);
                    ListViewModel.RaisePropertyChanged();
                },
                () => { });
        }

        /// <summary>
        /// Async void because it runs from an event handler; the method returns to the caller at
        /// the first await.
        /// </summary>
        private async void OnReadK7tmLog(Guid machineAndDeviceId)
        {
            // Only K7TM devices have this log; any other device or an unknown id returns at once.
            if (GetDevice(machineAndDeviceId) is not K7tm k7tm) return;
            var communicationViewModel = new CommunicationViewModel(serviceContainer, k7tm);
            // The communication popup supplies the cancel id, and the read gets the device's IP
            // address, its Modbus RTU slave address as a byte, and the device object itself.
            var results = await communicationViewModel.ShowCommunicatingWith(cancelId =>
                serviceContainer.GetItem<IK7tmCommunicationService>().ReadLog(k7tm.IpAddress, (byte)((IModbusRtuSlave)k7tm).SlaveAddress.Value, k7tm, cancelId));
            // If any error occurred, no file is written.
            if (results.IsAnyErrorOccured) return;
            var machineId = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.Machine.Id;
            // The CSV goes into the folder of the machine that owns the device, built from the
            // device's channel parameters.
            serviceContainer.GetItem<IDataFileService>().ExportK7tmLogDataFile(projectService.Project.GetMachineFolderPath(machineId), k7tm.ChannelParameters);
        }
    }
}
