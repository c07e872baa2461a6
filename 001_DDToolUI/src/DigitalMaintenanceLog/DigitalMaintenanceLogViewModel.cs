/*
 * View model for a machine's digital maintenance log screen. The user picks one of the machine's
 * abnormal conditions and then a capture date of that condition's log, and the view shows progress
 * and feature change rates for that date. New log entries come from the monitoring device or from
 * a file, and an entry can be deleted after a confirmation popup. Most public properties are
 * recomputed on every read from the two selection indexes. After each add or delete the handlers
 * raise a blanket change notification, write back the condition index and select the newest
 * capture date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DDTool.Application.Common.Interface;
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.DigitalMaintenanceLog;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.Dialog;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.UI.Communication;
using DDTool.UI.DigitalMaintenanceLog.ModalPopup;

namespace DDTool.UI.DigitalMaintenanceLog
{
    class DigitalMaintenanceLogViewModel : PropertyChangeNotifier
    {
        #region 外部プロパティ

        public string TargetName => GetTargetName();

        private DelegateCommand? getFromDeviceClickedCommand;
        public DelegateCommand GetFromDeviceClickedCommand
        {
            get
            {
                // The command object is created on the first read and reused. It can run only when
                // the service allows operation, no device communication is in progress, and the
                // current time is strictly later than the newest condition data capture time.
                return getFromDeviceClickedCommand ??= new DelegateCommand(
                    () => OnGetFromDeviceClicked(),
                    () =>
                    {
                        if (digitalMaintenanceLogService.CanOperate && !k7ddCommunicationService.IsInCommunicationProcess)
                        {
                            var now = DateTime.Now;
                            // CompareTo(object) treats null as smaller than any DateTime, so a
                            // machine with no condition data gives a positive result and leaves
                            // the command enabled. A last capture time equal to or later than now
                            // disables it.
                            if (now.CompareTo(machine.CurrentMachineConditionData
                                           .LastOrDefault()?.CaptureDateTime) <= 0) return false;

                            return true;
                        }
                        return false;
                    });
            }
        }

        private DelegateCommand? getFromFileClickedCommand;
        public DelegateCommand GetFromFileClickedCommand
        {
            get
            {
                return getFromFileClickedCommand ??= new DelegateCommand(
                    () => OnGetFromFileClicked(),
                    () =>
                    {
                        if (digitalMaintenanceLogService.CanOperate) return true;

                        return false;
                    });
            }
        }

        /// <summary>
        /// The list is rebuilt on every read, so index-based lookups elsewhere depend on the
        /// service returning targets in a stable order.
        /// </summary>
        public List<AbnormalListItem> AbnormalConditions => GetAbnormalConditions();

        /// <summary>
        /// Only properties that depend on the selected condition are notified.
        /// SelectedDateTimeIndex is left as it is, and callers such as SelectLastLog set it
        /// afterwards.
        /// </summary>
        public int SelectedAbnormalIndex 
        { 
            get => selectedAbnormalIndex;
            set
            {
                if (selectedAbnormalIndex == value) return;

                SetProperty(ref selectedAbnormalIndex, value);
                RaisePropertyChanged(nameof(TargetName));
                RaisePropertyChanged(nameof(DateTimeRangeText));
                RaisePropertyChanged(nameof(DigitalMaintenanceLog));
                RaisePropertyChanged(nameof(RecentDataCounts));
                RaisePropertyChanged(nameof(CanShowExpectationLine));
                RaisePropertyChanged(nameof(SelectedAbnormalProgress));
                RaisePropertyChanged(nameof(SelectedAbnormalProgressText));
                RaisePropertyChanged(nameof(SelectedDateTimeText));
                RaisePropertyChanged(nameof(SignificantFeatures));
                RaisePropertyChanged(nameof(UnexpectedlyChangedFeatures));
            }
        }

        public string DateTimeRangeText => GetDateTimeRange();

        /// <summary>
        /// Resolves the log whose AbnormalConditionId matches the condition at
        /// SelectedAbnormalIndex. It is null when the index is out of range or that condition has
        /// no log yet.
        /// </summary>
        public DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog? DigitalMaintenanceLog => digitalMaintenanceLogs?.Items.FirstOrDefault(x => x.AbnormalConditionId == AbnormalConditions.ElementAtOrDefault(SelectedAbnormalIndex)?.AbnormalId);

        public bool HideMemo
        {
            get => hideMemo;
            set => SetProperty(ref hideMemo, value);
        }

        /// <summary>
        /// Trace: with an empty item list the first operand is false. With a null collection the
        /// second comparison is null == 0, which is false. So this is true only when the first log
        /// exists and has zero progress entries.
        /// </summary>
        public bool ShowInitialNotation => !(digitalMaintenanceLogs?.Items.Count == 0)
                                            && digitalMaintenanceLogs?.Items.FirstOrDefault()?.Progresses.Count == 0;

        /// <summary>
        /// Only the properties that depend on the date are notified here. The condition-level ones
        /// stay unchanged.
        /// </summary>
        public int SelectedDateTimeIndex
        {
            get => selectedDateTimeIndex;
            set
            {
                if (selectedDateTimeIndex == value) return;
                SetProperty(ref selectedDateTimeIndex, value);
                RaisePropertyChanged(nameof(SelectedAbnormalProgress));
                RaisePropertyChanged(nameof(SelectedAbnormalProgressText));
                RaisePropertyChanged(nameof(SelectedDateTimeText));
                RaisePropertyChanged(nameof(SignificantFeatures));
                RaisePropertyChanged(nameof(UnexpectedlyChangedFeatures));
            }
        }

        private DelegateCommand<int>? popupDeleteClickedCommand;
        public DelegateCommand<int> PopupDeleteClickedCommand
        {
            get
            {
                // The parameter is an index into the selected log's CaptureDateTimes, and the
                // closure passes it through to the confirmation handler.
                return popupDeleteClickedCommand ??= new DelegateCommand<int>(
                    (selectedIndex) =>{ OnPopupDeleteClicked(selectedIndex); },
                    (selectedIndex) =>
                    {
                        if (digitalMaintenanceLogService.CanOperate) return true;
                        return false;
                    });
            }
        }

        /// <summary>
        /// A null log makes the lifted comparison false, so the line cannot be shown without a
        /// selected log.
        /// </summary>
        public bool CanShowExpectationLine => (DigitalMaintenanceLog?.CaptureDateTimes.Count >= MaintenanceStatistics.MinimumExpectationDataCount);

        public bool ShowExpectationLine
        {
            get => showExpectationLine;
            set
            {
                SetProperty(ref showExpectationLine, value);
                if(ShowExpectationLine)
                {
                    // The last entry of RecentDataCounts is the localized "All" item. If the list
                    // is empty, this sets -1, meaning no selection.
                    SelectedReferedRecentDataCountsIndex = RecentDataCounts.Count - 1;
                }
            }
        }

        public List<string> RecentDataCounts => GetRecentDataCounts();

        /// <summary>
        /// -1 marks that no recent-data-count entry is selected.
        /// </summary>
        private int selectedReferedRecentDataCountsIndex = -1;
        public int SelectedReferedRecentDataCountsIndex
        {
            get => selectedReferedRecentDataCountsIndex;
            set
            {
                SetProperty(ref selectedReferedRecentDataCountsIndex, value);
            }
        }

        public double SelectedAbnormalProgress => GetSelectedAbnormalProgress();

        public string SelectedAbnormalProgressText => GetSelectedAbnormalProgressText();

        public string SelectedDateTimeText => GetSelectedDateTimeText();

        public List<FeaturesListItem> UnexpectedlyChangedFeatures => GetUnexpectedlyChangedFeatures();

        public List<FeaturesListItem> SignificantFeatures => GetSignificantFeatures();

        #endregion

        #region 内部プロパティ

        private readonly IModalPopupService modalPopupService;

        private readonly IProjectService projectService;

        private readonly IDigitalMaintenanceLogService digitalMaintenanceLogService;

        private readonly IK7ddCommunicationService k7ddCommunicationService;

        private readonly Guid machineId;

        private readonly DDTool.Application.Machine.Machine machine;

        private readonly IMonitoringDevice monitoringDevice;

        /// <summary>
        /// This is the machine's log collection, captured once at construction, while
        /// GetAbnormalConditions looks the machine up again through the project on each call.
        /// </summary>
        private readonly DigitalMaintenanceLogs digitalMaintenanceLogs;
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Defaults to 0, so the first abnormal condition is selected initially.
        /// </summary>
        private int selectedAbnormalIndex;

        private bool hideMemo;

        private int selectedDateTimeIndex;

        private bool showExpectationLine;

        #endregion

        #region コンストラクタ

        internal DigitalMaintenanceLogViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
        {
            modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            projectService = serviceContainer.GetItem<IProjectService>();
            digitalMaintenanceLogService = serviceContainer.GetItem<IDigitalMaintenanceLogService>();
            k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            // A null property name asks bindings to refresh every property, which also re-queries
            // the commands' CanExecute whenever the communication state changes.
            k7ddCommunicationService.OnIsInCommunicationProcessChenged += (s, e) => RaisePropertyChanged(null);

            this.machineId = machineId;
            var machineAndMonitoring = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
            var targetMachine = machineAndMonitoring?.Machine;
            var targetMonitoring = machineAndMonitoring?.MonitoringDevice;
            // A machine id unknown to the project, or one lacking either a machine or a monitoring
            // device, makes construction fail.
            if (targetMachine is null || targetMonitoring is null) throw new ArgumentNullException();

            this.machine = targetMachine; 
            this.monitoringDevice = targetMonitoring;

            this.digitalMaintenanceLogs = machine.DigitalMaintenanceLogs;
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, monitoringDevice);


        }

        #endregion

        #region public method

        #endregion

        #region private method

        private string GetTargetName()
        {
            // Any index outside the current condition list yields an empty name instead of
            // throwing.
            if (machine == null || selectedAbnormalIndex < 0 || selectedAbnormalIndex >= AbnormalConditions.Count) return string.Empty;

            return $"{machine.Name} / {AbnormalConditions[selectedAbnormalIndex].PartsName} / {AbnormalConditions[selectedAbnormalIndex].AbnormalName}";
        }

        private async void OnGetFromDeviceClicked()
        {
            // Only K7dd devices are handled. For any other device type, the click does nothing.
            var targetDevice = monitoringDevice as K7dd;
            if(targetDevice is null) return;

            // The index is captured before the update so it can be written back after the blanket
            // refresh below.
            var targetAbnormalIndex = SelectedAbnormalIndex;

            // Setting true and then false raises two change notifications while leaving the value
            // false.
            HideMemo = true;
            HideMemo = false;

            // The channels to read depend on the device's wiring method.
            var channelIndexes = K7ddFeaturesIndex.GetFeaturesChannelIndexes(targetDevice.WiringMethod);
            (var deviceValues, var getDateTime) = await communicationViewModel.GetMachineConditionData(channelIndexes, LogTypes.Features);
            // A log entry is created only when both the values and the capture time came back.
            // Otherwise the view is still refreshed.
            if(deviceValues is not null && getDateTime is not null)
            {
                digitalMaintenanceLogService.CreateLog(machineId, deviceValues, (DateTime)getDateTime);
            }

            RaisePropertyChanged(null);

            // The setter's equality check means this only notifies if the value actually differs
            // from the current one.
            SelectedAbnormalIndex = targetAbnormalIndex;
            // Adding an entry can lengthen RecentDataCounts, so the "All" item is re-selected at
            // its new position.
            if(ShowExpectationLine && RecentDataCounts.Any())
            {
                SelectedReferedRecentDataCountsIndex = RecentDataCounts.Count - 1;
            }

            SelectLastLog();
        }


        private void OnGetFromFileClicked()
        {
            var targetAbnormalIndex = SelectedAbnormalIndex;

            HideMemo = true;
            HideMemo = false;

            // A null or empty path, for example a cancelled dialog, skips log creation, but the
            // refresh and reselection below still run.
            var filePath = CommonDialog.OpenFeaturesFileDialog();
            if (!string.IsNullOrEmpty(filePath))
            {
                digitalMaintenanceLogService.CreateLogFromFile(machineId, filePath);
            }

            RaisePropertyChanged(null);

            SelectedAbnormalIndex = targetAbnormalIndex;
            if (ShowExpectationLine && RecentDataCounts.Any())
            {
                SelectedReferedRecentDataCountsIndex = RecentDataCounts.Count - 1;
            }

            SelectLastLog();
        }

        private void SelectLastLog()
        {
            // Trace: a null log gives (true, false) and results in -1. A log with 0 dates gives
            // (false, false) and results in -1. A log with 3 dates gives (true, true) and results
            // in 2, the last date.
            SelectedDateTimeIndex = (DigitalMaintenanceLog?.CaptureDateTimes.Count != 0, DigitalMaintenanceLog?.CaptureDateTimes.Count >= 1) switch
            {
                (true, true) => (DigitalMaintenanceLog?.CaptureDateTimes.Count ?? 1) - 1,
                _ => -1
            };
        }

        /// <summary>
        /// Each target's list progress is the last entry of its log's Progresses, or 0 when the
        /// condition has no log. AbnormalListItem scales it to percent, so 0.42 becomes 42.
        /// </summary>
        private List<AbnormalListItem> GetAbnormalConditions()
        {
            var machineAndMonitoring = projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
            if (machineAndMonitoring == null) return new List<AbnormalListItem>();

            var list = new List<AbnormalListItem>();
            foreach (var target in digitalMaintenanceLogService.GetTargets(machineId))
            {
                var targetLog = machineAndMonitoring.Machine.DigitalMaintenanceLogs.Items.FirstOrDefault(x => x.AbnormalConditionId == target.Id);
                var progress = targetLog?.Progresses.LastOrDefault();

                list.Add(new AbnormalListItem(
                    target.Id,
                    target.PartsName,
                    target.AbnormalName,
                    progress ?? 0
                    ));
            }

            return list;
        }

        private string GetDateTimeRange()
        {
            // One date shows alone. Two or more show as the first and last entries joined by " -
            // ". No log or no dates gives an empty string.
            if (DigitalMaintenanceLog?.CaptureDateTimes.Count == 1)
            {
                return (DigitalMaintenanceLog.CaptureDateTimes.FirstOrDefault()).ToShortDateString();
            }

            if(DigitalMaintenanceLog?.CaptureDateTimes.Count > 1) 
            {
                return DigitalMaintenanceLog.CaptureDateTimes.FirstOrDefault().ToShortDateString()
                    + " - "
                    + DigitalMaintenanceLog.CaptureDateTimes.LastOrDefault().ToShortDateString();

            }

            return string.Empty;
        }

        /// <summary>
        /// The popup is modal. The actual deletion happens in OnConfirmationClosed once the popup
        /// reports how it was closed.
        /// </summary>
        private void OnPopupDeleteClicked(int selectedIndex)
        {
            var viewModel = new DataDeleteConfirmationViewModel();
            viewModel.CloseRequested += (s, e) => OnConfirmationClosed(s, e, selectedIndex);
            modalPopupService.ShowModalPopup(this, viewModel);
        }

        private void OnConfirmationClosed(object? sender, PopupWindowCloseEvnetArgs? e, int selectedIndex)
        {
            // A missing close argument or a Cancel close leaves the log untouched.
            if (e is null || e.CloseReason == CloseReasons.Cancel) return;

            var targetAbnormalIndex = SelectedAbnormalIndex;

            var targetDigitalMaintenanceLog = DigitalMaintenanceLog;
            var targetCaptureDateTime = targetDigitalMaintenanceLog?.CaptureDateTimes.ElementAtOrDefault(selectedIndex);
            // This returns early when no log is selected for the current condition.
            if(targetCaptureDateTime is null) return;

            digitalMaintenanceLogService.DeleteLog(machineId, targetDigitalMaintenanceLog?.AbnormalConditionId, (DateTime)targetCaptureDateTime);

            RaisePropertyChanged(null);

            SelectedAbnormalIndex = targetAbnormalIndex;

            SelectLastLog();
            // After a deletion, the expectation line stays on only if the log still holds at least
            // MinimumExpectationDataCount dates. Otherwise it is switched off and the count
            // selection is cleared to -1.
            if(ShowExpectationLine && (DigitalMaintenanceLog?.CaptureDateTimes.Count >= MaintenanceStatistics.MinimumExpectationDataCount))
            {
                SelectedReferedRecentDataCountsIndex = RecentDataCounts.Count - 1;
            }
            else
            {
                ShowExpectationLine = false;
                SelectedReferedRecentDataCountsIndex = -1;
            }
        }

        private double GetSelectedAbnormalProgress()
        {
            // double.Epsilon serves as a "no value" marker that GetSelectedAbnormalProgressText
            // turns into "--". Progress is stored as a fraction, so 0.374 becomes 37.4 and is
            // shown as "37".
            if (DigitalMaintenanceLog?.Progresses.Count == 0) return double.Epsilon;
            var progress = DigitalMaintenanceLog?.Progresses.ElementAtOrDefault(SelectedDateTimeIndex);
            if (progress is not null) return (double)progress * 100;

            return double.Epsilon;
        }

        private string GetSelectedAbnormalProgressText()
        {
            var value = SelectedAbnormalProgress;
            if (value == double.Epsilon) return "--";

            return value.ToString("N0");
        }

        private string GetSelectedDateTimeText()
        {
            if (DigitalMaintenanceLog is null 
                || DigitalMaintenanceLog.CaptureDateTimes.Count == 0) return string.Empty;
            // The date and time are joined with a space, using the current culture's short date
            // and short time formats.
            var captureDateTime = DigitalMaintenanceLog?.CaptureDateTimes.ElementAtOrDefault(SelectedDateTimeIndex);
            return "" + captureDateTime?.ToShortDateString() + " " + captureDateTime?.ToShortTimeString();
        }

        private List<FeaturesListItem> GetSignificantFeatures()
        {
            var list = new List<FeaturesListItem>();
            if(DigitalMaintenanceLog == null ) return list;

            // Only logs flagged significant and having change rates are listed. The rate for the
            // selected date is shown as a whole percent, so 0.153 becomes "15%". A null
            // ChangeRates list is not skipped and shows "0%".
            foreach(var log in DigitalMaintenanceLog.MaintenanceStatistics.ChangeRateLogs)
            {
                if(!log.IsSignificant) continue;
                if(log.ChangeRates?.Count == 0) continue;
                var changeRate = log.ChangeRates?.ElementAtOrDefault(SelectedDateTimeIndex);
                var rateText = "0%";
                if(changeRate is not null)
                {
                    rateText = $"{((double)changeRate * 100).ToString("N0")}%";
                }

                list.Add(new FeaturesListItem(log.Features, rateText));
            }

            return list;
        }

        private List<FeaturesListItem> GetUnexpectedlyChangedFeatures()
        {
            var list = new List<FeaturesListItem>();

            if (DigitalMaintenanceLog == null) return list;

            foreach (var log in DigitalMaintenanceLog.MaintenanceStatistics.ChangeRateLogs)
            {
                // A missing flag list, or an index outside it, counts as false. A feature is
                // listed when either the progress flag or the average flag is set.
                var isProgressUnexpected = log.IsUnexpectedlyChangedOnProgress?.ElementAtOrDefault(SelectedDateTimeIndex) ?? false;
                var isAverageUnexpected = log.IsUnexpectedlyChangedOnAverage?.ElementAtOrDefault(SelectedDateTimeIndex) ?? false;
                if (log.ChangeRates?.Count == 0) continue;
                if(isProgressUnexpected || isAverageUnexpected)
                {
                    list.Add(new FeaturesListItem(log.Features, string.Empty, isProgressUnexpected, isAverageUnexpected));
                }
            }

            return list;
        }

        private List<string> GetRecentDataCounts()
        {
            // When a null log makes the lifted comparison false, execution continues with count 0,
            // so the result is just the "All" item.
            if(DigitalMaintenanceLog?.CaptureDateTimes.Count < MaintenanceStatistics.MinimumExpectationDataCount) return new List<string>();

            var from = MaintenanceStatistics.MinimumExpectationDataCount;
            // With N = MinimumExpectationDataCount and C dates, the list holds "N" through "C-1"
            // followed by "All". For example, N of 5 and C of 8 gives "5", "6", "7", "All", and C
            // equal to N gives only "All".
            var count = DigitalMaintenanceLog is null ? 0 : DigitalMaintenanceLog.CaptureDateTimes.Count - from;
            var list = Enumerable.Range(from, count).Select((x) => x.ToString()).ToList();
            list.Add(ResourceManagers.GetDomainString("All"));

            return list;
        }

        #endregion
    }

    /// <summary>
    /// Row of the abnormal condition list. Progress arrives as a fraction and is stored multiplied
    /// by 100.
    /// </summary>
    class AbnormalListItem
    {
        public Guid AbnormalId { get; }
        public string PartsName { get; }
        public string AbnormalName { get; }
        public double Progress { get; }

        internal AbnormalListItem(Guid abnormalId, string partsName, string abnormalName, double progress)
        {
            AbnormalId = abnormalId;
            PartsName = partsName;
            AbnormalName = abnormalName;
            Progress = progress * 100;
        }
    }

    /// <summary>
    /// Row of the feature lists. The two-argument constructor leaves both unexpected-change flags
    /// false and serves the significant list. The four-argument one serves the unexpected list with
    /// an empty RateText.
    /// </summary>
    class FeaturesListItem
    {
        public IFeatures Features { get; }
        public string RateText { get; }
        public bool IsUnexpectedlyChangedOnProgress { get; }
        public bool IsUnexpectedlyChangedOnAverage { get; }

        internal FeaturesListItem(IFeatures features, string rateText)
        {
            Features = features;
            RateText = rateText;
        }

        public FeaturesListItem(IFeatures features, string rateText, bool isUnexpectedlyChangedOnProgress, bool isUnexpectedlyChangedOnAverage) : this(features, rateText)
        {
            IsUnexpectedlyChangedOnProgress = isUnexpectedlyChangedOnProgress;
            IsUnexpectedlyChangedOnAverage = isUnexpectedlyChangedOnAverage;
        }
    }
}
