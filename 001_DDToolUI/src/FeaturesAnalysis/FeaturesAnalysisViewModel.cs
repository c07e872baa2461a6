/*
 * The analysis screen of one abnormal condition of a K7DD machine: normal and abnormal machine
 * condition data captured from the device or registered from a file (after the data change
 * confirmation where results would be lost), or unregistered; the device's memorized min/max
 * values or an application setting file instead of abnormal data; the features the analysis
 * selected, changed by the user and completed; and the threshold calculation
 * (ThresholdCalculationViewModel) finished after the finish confirmation. ShownPage is the part the home
 * list asked for ("DataRegistration" or "FeaturesAnalysis"). Finished asks the host to go home.
 * The home list names the machine by its machine id; the services take the id of its entry.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Machine;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.FeaturesAnalysis.ModalPopup;
using DDTool.UI.FeaturesAnalysis.ThresholdCalculation;

namespace DDTool.UI.FeaturesAnalysis
{
    internal class FeaturesAnalysisViewModel : PropertyChangeNotifier
    {
        private readonly IProjectService projectService;
        private readonly IMachineConditionDataService machineConditionDataService;
        private readonly IFeaturesAnalysisService featuresAnalysisService;
        private readonly IModalPopupService modalPopupService;
        private readonly IK7ddCommunicationService k7ddCommunicationService;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// The id of the entry in MachineAndMonitoringDevices, resolved once from the machine id in
        /// the constructor. The data and analysis services are called with this id, not the machine
        /// id.
        /// </summary>
        private readonly Guid machineAndDeviceId;
        private readonly Guid abnormalConditionId;
        private string shownPage;

        internal event EventHandler? Finished;

        public string ShownPage
        {
            get => shownPage;
            // SetProperty raises the change, so the view switches parts when the page is set after
            // construction.
            set => SetProperty(ref shownPage, value);
        }

        public ThresholdCalculationViewModel ThresholdCalculationViewModel { get; }

        /// <summary>
        /// Looked up from the project's current entry on every access, not cached. The ! means an
        /// id absent from the project throws here.
        /// </summary>
        private Application.Machine.Machine Machine => projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.Machine;

        /// <summary>
        /// The direct cast throws InvalidCastException when the entry's device is not a K7dd.
        /// </summary>
        private K7dd K7dd => (K7dd)projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.MonitoringDevice;

        public AbnormalCondition AbnormalCondition => Machine.AbnormalConditions.GetItem(abnormalConditionId)!;

        /// <summary>The features the analysis gave, in a new list each time the analysis refills them; IsSelected is the user's choice.</summary>
        public IReadOnlyList<FeaturesAnalysisResult> FeaturesAnalysisResults => AbnormalCondition.FeaturesAnalysisResults.Items.ToList();

        private DelegateCommand? registerNormalDataFromDeviceCommand;
        public DelegateCommand RegisterNormalDataFromDeviceCommand => registerNormalDataFromDeviceCommand ??= new DelegateCommand(
            () => WithConfirmation(true, async () =>
            {
                // CaptureFromDevice gives (null, null) whenever it failed or was cancelled, so
                // nothing is registered. When data is present the capture time is too, which is
                // why .Value is taken.
                var (data, captureDateTime) = await CaptureFromDevice();
                if (data is not null) machineConditionDataService.RegisterNormalData(machineAndDeviceId, data, captureDateTime!.Value);
            }));

        private DelegateCommand? registerAbnormalDataFromDeviceCommand;
        public DelegateCommand RegisterAbnormalDataFromDeviceCommand => registerAbnormalDataFromDeviceCommand ??= new DelegateCommand(
            () => WithConfirmation(false, async () =>
            {
                var (data, captureDateTime) = await CaptureFromDevice();
                if (data is not null) machineConditionDataService.RegisterAbnormalData(machineAndDeviceId, abnormalConditionId, data, captureDateTime!.Value);
            }));

        private DelegateCommand? readMinMaxValuesCommand;
        public DelegateCommand ReadMinMaxValuesCommand => readMinMaxValuesCommand ??= new DelegateCommand(async () =>
        {
            // The slave address is narrowed to a byte to serve as the Modbus unit id.
            var results = await communicationViewModel.ShowCommunicatingWith(cancelId =>
                k7ddCommunicationService.ReadMaxMinValues(K7dd.IpAddress, (byte)K7dd.SlaveAddress, K7dd, cancelId));
            // Both the min and the max arrays are required. If either is missing, nothing is
            // registered and nothing is refreshed.
            if (results.IsAnyErrorOccured || results.Option.maxValues is null || results.Option.minValues is null) return;
            featuresAnalysisService.RegisterValuesMemorizedInMonitoringDevice(AbnormalCondition, results.Option.minValues, results.Option.maxValues);
            Refresh();
        });

        private DelegateCommand? clearMinMaxValuesCommand;
        public DelegateCommand ClearMinMaxValuesCommand => clearMinMaxValuesCommand ??= new DelegateCommand(
            () =>
            {
                featuresAnalysisService.ClearValuesMemorizedInMonitoringDevice(AbnormalCondition);
                Refresh();
            });

        private DelegateCommand? registerApplicationSettingFileCommand;
        /// <summary>
        /// WithFile finishes synchronously and returns a completed Task, so discarding it loses no
        /// work.
        /// </summary>
        public DelegateCommand RegisterApplicationSettingFileCommand => registerApplicationSettingFileCommand ??= new DelegateCommand(
            () => _ = WithFile(path => featuresAnalysisService.RegisterApplicationSettingFile(AbnormalCondition, path)));

        private DelegateCommand? deleteApplicationSettingFileCommand;
        public DelegateCommand DeleteApplicationSettingFileCommand => deleteApplicationSettingFileCommand ??= new DelegateCommand(
            () =>
            {
                featuresAnalysisService.DeleteApplicationSettingFile(AbnormalCondition);
                Refresh();
            });

        private DelegateCommand? analyzeCommand;
        public DelegateCommand AnalyzeCommand => analyzeCommand ??= new DelegateCommand(() =>
        {
            featuresAnalysisService.AnalyzeManually(AbnormalCondition);
            Refresh();
        });

        private DelegateCommand? registerNormalDataFromFileCommand;
        /// <summary>
        /// WithFile fits WithConfirmation's Func&lt;Task&gt;, so the file dialog opens only after
        /// the confirmation, or at once when none is needed.
        /// </summary>
        public DelegateCommand RegisterNormalDataFromFileCommand => registerNormalDataFromFileCommand ??= new DelegateCommand(
            () => WithConfirmation(true, () => WithFile(path => machineConditionDataService.RegisterNormalDataFromFile(machineAndDeviceId, path))));

        private DelegateCommand? registerAbnormalDataFromFileCommand;
        public DelegateCommand RegisterAbnormalDataFromFileCommand => registerAbnormalDataFromFileCommand ??= new DelegateCommand(
            () => WithConfirmation(false, () => WithFile(path => machineConditionDataService.RegisterAbnormalDataFromFile(machineAndDeviceId, abnormalConditionId, path))));

        private DelegateCommand? unregisterNormalDataCommand;
        public DelegateCommand UnregisterNormalDataCommand => unregisterNormalDataCommand ??= new DelegateCommand(
            () =>
            {
                machineConditionDataService.UnregisterNormalData(machineAndDeviceId);
                Refresh();
            });

        private DelegateCommand? unregisterAbnormalDataCommand;
        public DelegateCommand UnregisterAbnormalDataCommand => unregisterAbnormalDataCommand ??= new DelegateCommand(
            () =>
            {
                machineConditionDataService.UnregisterAbnormalData(machineAndDeviceId, abnormalConditionId);
                Refresh();
            });

        private DelegateCommand? completeFeaturesSelectionCommand;
        public DelegateCommand CompleteFeaturesSelectionCommand => completeFeaturesSelectionCommand ??= new DelegateCommand(
            () =>
            {
                featuresAnalysisService.CompleteFeaturesSelection(Machine, abnormalConditionId);
                Refresh();
            },
            () => featuresAnalysisService.CanStartFeaturesAnalysis(machineAndDeviceId));

        private DelegateCommand? finishCommand;
        public DelegateCommand FinishCommand => finishCommand ??= new DelegateCommand(() =>
        {
            // The calculation is completed and the project saved before the confirmation appears.
            // Finished is raised on any close reason, not only Ok.
            featuresAnalysisService.CompleteAlarmThresholdCalculation(Machine, abnormalConditionId);
            projectService.Save();
            var confirmation = new AnalysisFinishConfirmationViewModel();
            confirmation.CloseRequested += (s, e) => Finished?.Invoke(this, EventArgs.Empty);
            modalPopupService.ShowModalPopup(this, confirmation);
        });

        internal FeaturesAnalysisViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalConditionId, string shownPage)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            // First throws InvalidOperationException when no entry holds a machine with this id,
            // so the page cannot open for an unknown machine.
            var machineAndDeviceId = projectService.Project.MachineAndMonitoringDevices.Items.First(x => x.Machine.Id == machineId).Id;
            machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();
            this.machineAndDeviceId = machineAndDeviceId;
            this.abnormalConditionId = abnormalConditionId;
            // The field is set directly, so no change notification is raised during construction.
            this.shownPage = shownPage;
            ThresholdCalculationViewModel = new ThresholdCalculationViewModel(serviceContainer, machineAndDeviceId, abnormalConditionId);
            // A changed alarm level raises PropertyChanged with null, making every binding of this
            // view model read again.
            ThresholdCalculationViewModel.AlarmLevelChanged += (s, e) => RaisePropertyChanged(null);
            // Created last because the K7dd property needs machineAndDeviceId already assigned.
            communicationViewModel = new CommunicationViewModel(serviceContainer, K7dd);
        }

        /// <summary>
        /// The channel indexes depend on the device's wiring method. Only the Features log is
        /// captured here.
        /// </summary>
        private Task<(List<List<short>>? data, DateTime? captureDateTime)> CaptureFromDevice()
            => communicationViewModel.GetMachineConditionData(K7ddFeaturesIndex.GetFeaturesChannelIndexes(K7dd.WiringMethod), LogTypes.Features);

        /// <summary>Runs the registration, after the data change confirmation where the analysis results would be lost.</summary>
        private void WithConfirmation(bool isNormalDataChanged, Func<Task> register)
        {
            // async void, because the caller returns at once. Refresh runs only after the
            // registration's task completes, for a capture after its whole communication. An
            // exception from register is not returned to the caller.
            async void Register()
            {
                await register();
                Refresh();
            }
            // When no analysis results would be lost, the registration runs without asking.
            if (!featuresAnalysisService.NeedDataChangeConfirmation(Machine, abnormalConditionId, isNormalDataChanged))
            {
                Register();
                return;
            }
            // Subscribed after showing, so that the slot is emptied before a capture's wait popup is shown.
            var confirmation = new DataChangeConfirmationViewModel();
            modalPopupService.ShowModalPopup(this, confirmation);
            confirmation.CloseRequested += (s, e) =>
            {
                // Only Ok registers. Cancel or Ignore leave the data and results unchanged.
                if (e?.CloseReason == CloseReasons.Ok) Register();
            };
        }

        private Task WithFile(Action<string> register)
        {
            // A cancelled dialog gives a null or empty path, which skips the registration. The
            // view is refreshed either way.
            var path = CommonDialog.OpenFeaturesFileDialog();
            if (!string.IsNullOrEmpty(path)) register(path);
            Refresh();
            return Task.CompletedTask;
        }

        /// <summary>Shows the results again after a registration, a removal, an analysis or a change of the selection.</summary>
        internal void Refresh()
        {
            // A null property name tells WPF that every property changed. FeaturesAnalysisResults
            // is therefore re-read, building a new list from the abnormal condition.
            RaisePropertyChanged(null);
            // The threshold calculation view model raises its own notifications, so its results
            // list must be told separately.
            ThresholdCalculationViewModel.RaisePropertyChanged(nameof(ThresholdCalculationViewModel.FeaturesAnalysisResults));
        }
    }
}
