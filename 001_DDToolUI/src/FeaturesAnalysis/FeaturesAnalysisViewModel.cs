/*
 * The analysis screen of one abnormal condition of a K7DD machine: normal and abnormal machine
 * condition data registered from a file or unregistered, the feature selection completed, and the
 * threshold calculation (ThresholdCalculationViewModel) finished. ShownPage is the part the home
 * list asked for ("DataRegistration" or "FeaturesAnalysis"). Finished asks the host to go home.
 * The home list names the machine by its machine id; the services take the id of its entry.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.FeaturesAnalysis.ThresholdCalculation;

namespace DDTool.UI.FeaturesAnalysis
{
    internal class FeaturesAnalysisViewModel : PropertyChangeNotifier
    {
        private const string CsvFilter = "CSV(*.csv)|*.csv";
        private readonly IProjectService projectService;
        private readonly IMachineConditionDataService machineConditionDataService;
        private readonly IFeaturesAnalysisService featuresAnalysisService;
        private readonly Guid machineAndDeviceId;
        private readonly Guid abnormalConditionId;
        private string shownPage;

        internal event EventHandler? Finished;

        public string ShownPage
        {
            get => shownPage;
            set => SetProperty(ref shownPage, value);
        }

        public ThresholdCalculationViewModel ThresholdCalculationViewModel { get; }

        private Application.Machine.Machine Machine => projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)!.Machine;

        private DelegateCommand? registerNormalDataFromFileCommand;
        public DelegateCommand RegisterNormalDataFromFileCommand => registerNormalDataFromFileCommand ??= new DelegateCommand(
            () => WithFile(path => machineConditionDataService.RegisterNormalDataFromFile(machineAndDeviceId, path)));

        private DelegateCommand? registerAbnormalDataFromFileCommand;
        public DelegateCommand RegisterAbnormalDataFromFileCommand => registerAbnormalDataFromFileCommand ??= new DelegateCommand(
            () => WithFile(path => machineConditionDataService.RegisterAbnormalDataFromFile(machineAndDeviceId, abnormalConditionId, path)));

        private DelegateCommand? unregisterNormalDataCommand;
        public DelegateCommand UnregisterNormalDataCommand => unregisterNormalDataCommand ??= new DelegateCommand(
            () => machineConditionDataService.UnregisterNormalData(machineAndDeviceId));

        private DelegateCommand? unregisterAbnormalDataCommand;
        public DelegateCommand UnregisterAbnormalDataCommand => unregisterAbnormalDataCommand ??= new DelegateCommand(
            () => machineConditionDataService.UnregisterAbnormalData(machineAndDeviceId, abnormalConditionId));

        private DelegateCommand? completeFeaturesSelectionCommand;
        public DelegateCommand CompleteFeaturesSelectionCommand => completeFeaturesSelectionCommand ??= new DelegateCommand(
            () => featuresAnalysisService.CompleteFeaturesSelection(Machine, abnormalConditionId),
            () => featuresAnalysisService.CanStartFeaturesAnalysis(machineAndDeviceId));

        private DelegateCommand? finishCommand;
        public DelegateCommand FinishCommand => finishCommand ??= new DelegateCommand(() =>
        {
            featuresAnalysisService.CompleteAlarmThresholdCalculation(Machine, abnormalConditionId);
            projectService.Save();
            Finished?.Invoke(this, EventArgs.Empty);
        });

        internal FeaturesAnalysisViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalConditionId, string shownPage)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            var machineAndDeviceId = projectService.Project.MachineAndMonitoringDevices.Items.First(x => x.Machine.Id == machineId).Id;
            machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
            featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();
            this.machineAndDeviceId = machineAndDeviceId;
            this.abnormalConditionId = abnormalConditionId;
            this.shownPage = shownPage;
            ThresholdCalculationViewModel = new ThresholdCalculationViewModel(serviceContainer, machineAndDeviceId, abnormalConditionId);
        }

        private void WithFile(Action<string> register)
        {
            var path = CommonDialog.OpenFileDialog("Select CSV File", CsvFilter);
            if (string.IsNullOrEmpty(path)) return;
            register(path);
            RaisePropertyChanged(null);
        }
    }
}
