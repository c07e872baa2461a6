/*
 * Runs the screen that records and charts measurements for one chosen machine and device pair at a
 * time. The pairs come from the logging service; the selected index picks the current pair and
 * fills the generic, typed and info fields, which then drive the item lists and the two feature
 * charts and two status charts in LoggingChartViewModel. Selecting a pair, closing a picking
 * popup, stopping, or a data update from the service all end in the same drawing sequence: feature
 * data, handler re-subscription, status data, shared view-area dates, then chart updates. Around
 * each rebuild the service's CanContinue flag for the device is set to false and then back to
 * true. lockObjectForChartUpdating keeps a selection change and a data-driven redraw from running
 * together. Recording runs in one pool task per device, and their results feed a one-time
 * out-of-memory alert that is guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using DDTool.Application.DataFile;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.FeaturesPicking;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.FeaturesPicking;
using DDTool.UI.Logging;
using DDTool.UI.Logging.Chart;
using DDTool.UI.Logging.ModalPopup;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// Keeps the current target in several places at once: the generic device, its machine, the
    /// pair's LoggingInfo and FeaturesPickingInfo, and one typed field per model. deviceModel
    /// decides which typed field is read. Each selection replaces only the typed field of its own
    /// model, so fields of other models keep devices from earlier selections. That is why every
    /// model branch below checks both deviceModel and its own typed field.
    /// </summary>
    internal class LoggingViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// The services are taken from the container once, in the constructor, and are never
        /// replaced afterwards.
        /// </summary>
        readonly IModalPopupService modalPopupService;

        readonly IProjectService projectService;

        readonly ILoggingService loggingService;

        readonly IDataFileService dataFileService;

        /// <summary>
        /// Settings of the selected pair: the target type that picks how the item lists are built,
        /// and the shown-item indexes. MemoryShownItemIndexes writes these indexes and
        /// LoadShownItemsCondition reads them back after a rebuild.
        /// </summary>
        LoggingInfo loggingInfo;

        /// <summary>
        /// For each abnormal-condition id, holds the positions of the picked analysis results.
        /// LoadLoggingTargetItems uses it when the target type is features analysis results.
        /// </summary>
        FeaturesPickingInfo featuresPickingInfo;

        /// <summary>
        /// Supplies TargetName and the abnormal conditions that the analysis-results command and
        /// item list read.
        /// </summary>
        Machine targetMachine;

        /// <summary>
        /// The device whose Id is compared with each data update. It is also the key passed with
        /// every CanContinue change, and the device whose data folder is opened.
        /// </summary>
        IMonitoringDevice targetMonitoringDevice;

        /// <summary>
        /// Typed views of the targets, one field per model. Each stays null until a pair of that
        /// model has been seen. Once set, a field is only replaced by a later pair of the same
        /// model.
        /// </summary>
        K7dd targetK7dd;

        K7tm targetK7tm;

        K7ge targetK7ge;

        K6cm targetK6cm;

        K6pm targetK6pm;

        Km targetKm;

        /// <summary>
        /// Filled once in the constructor in the order the service returns the pairs.
        /// ChangeLoggingTargetSources applies the same index to the service's own list, so both
        /// lists must keep the same order.
        /// </summary>
        public List<LoggingTargetMachineAndDevice> LoggingTargetMachineAndDevices { get; set; } = new();

        /// <summary>
        /// Shared by every refresh path. Features1, Features2, Status1 and Status2 are written here
        /// and are reset with SetFeaturesDefaultValues and SetStatusDefaultValues before a full
        /// redraw.
        /// </summary>
        public LoggingChartViewModel LoggingChartViewModel { get; } = new();

        /// <summary>
        /// Captured in the constructor, so the view model has to be created on the UI thread.
        /// UpdateLoggingData uses it to run the pair refresh on that thread.
        /// </summary>
        Dispatcher currentDispatcher;

        /// <summary>
        /// The most recent picking popup. The close handlers read the picks back from this field,
        /// not from the event sender.
        /// </summary>
        FeaturesPickingViewModel featuresPickingViewModel;

        /// <summary>
        /// Backing field of DeviceModel. The constructor writes it directly, so no change is raised
        /// there. ChangeLoggingTargetSources goes through the property instead.
        /// </summary>
        Models deviceModel;

        /// <summary>
        /// Feature items are used by every model except K6PM. K6PM lists sensors in
        /// LoggingTargetSensorItems, with the features of each sensor in its ListSegment. Status
        /// items are used by all models.
        /// </summary>
        public ObservableCollection<LoggingTargetFeatureItem> LoggingTargetFeatureItems { get; set; } = new();
        public ObservableCollection<LoggingTargetSensorItem> LoggingTargetSensorItems { get; set; } = new();
        public ObservableCollection<LoggingTargetStatusItem> LoggingTargetStatusItems { get; set; } = new();

        /// <summary>
        /// Set whenever a K6cm pair becomes the target. LoadLoggingTargetStatusItems passes it to
        /// GetLoggingTargetStatusNames, so the status list depends on it.
        /// </summary>
        public K6cmModels K6cmModel { get; private set; }

        public Models DeviceModel
        {
            get { return this.deviceModel; }
            set { SetProperty(ref this.deviceModel, value); }
        }

        public string TargetName { get => this.targetMachine.Name; }

        public string TargetMonitoringDeviceName { get => this.targetMonitoringDevice.ModelName; }

        /// <summary>
        /// Read live from the service on every access. The constructor's OnIsProcessingChenged
        /// handler raises a change for all properties, so bindings to this value refresh when
        /// recording starts or stops.
        /// </summary>
        public bool IsLogging { get => this.loggingService.IsProcessing; }

        /// <summary>
        /// False while recording. Otherwise true only when the service reports an existing data
        /// location for the current device. The open-folder command uses it as its CanExecute.
        /// </summary>
        public bool CanOpenLoggingDataFileLocation
        {
            get
            {
                return !this.IsLogging
                    && this.loggingService.LoggingDataLocationExisted(this.targetMonitoringDevice);
            }
        }

        DelegateCommand allFeaturesClickedCommand;

        /// <summary>
        /// Each command is created on first read and cached. Its CanExecute lambda reads live state
        /// such as IsLogging every time it is evaluated, so no flag needs to be stored.
        /// </summary>
        public DelegateCommand AllFeaturesClickedCommand
        {
            get
            {
                if (this.allFeaturesClickedCommand is null)
                {
                    this.allFeaturesClickedCommand =
                        new DelegateCommand(() => this.OnAllFeaturesClicked(), () => !this.IsLogging);
                }

                return this.allFeaturesClickedCommand;
            }
        }

        DelegateCommand featuresAnalysisResultsClickedCommand;

        /// <summary>
        /// Enabled only when not recording and at least one abnormal condition of the target
        /// machine has finished its alarm threshold calculation. A machine with no conditions gives
        /// false through Any.
        /// </summary>
        public DelegateCommand FeaturesAnalysisResultsClickedCommand
        {
            get
            {
                if (this.featuresAnalysisResultsClickedCommand is null)
                {
                    this.featuresAnalysisResultsClickedCommand =
                        new DelegateCommand(
                            () => this.OnFeaturesAnalysisResultsClicked(),
                            () => !this.IsLogging && this.targetMachine.AbnormalConditions.Items
                                .Any(i => i.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted));
                }

                return this.featuresAnalysisResultsClickedCommand;
            }
        }

        DelegateCommand alarmSettingsClickedCommand;

        /// <summary>
        /// Enabled only when not recording and targetK7dd has completed alarm settings. When
        /// targetK7dd is null, the ?? turns the result into false.
        /// </summary>
        public DelegateCommand AlarmSettingsClickedCommand
        {
            get
            {
                if (this.alarmSettingsClickedCommand is null)
                {
                    this.alarmSettingsClickedCommand = new DelegateCommand(
                        () => this.OnAlarmSettingsClicked(),
                        () => !this.IsLogging && (this.targetK7dd?.IsAlarmSettingsCompleted ?? false));
                }

                return this.alarmSettingsClickedCommand;
            }
        }

        /// <summary>
        /// Reads and writes the interval stored on targetK7dd. With no K7dd, the getter yields the
        /// enum's zero value and the setter returns at once.
        /// </summary>
        public K7ddLoggingIntervals SelectedLoggingIntervalK7dd
        {
            get
            {
                return this.targetK7dd?.LoggingInterval ?? 0;
            }

            set
            {
                // An unchanged value returns early, so the precaution popup appears only on a real
                // change and no change is raised.
                if (this.targetK7dd is null || this.targetK7dd.LoggingInterval == value)
                {
                    return;
                }

                this.targetK7dd.LoggingInterval = value;

                // The interval is stored before the service is asked whether it needs a warning.
                // The popup therefore only informs, and the stored value does not depend on how it
                // is closed.
                if (this.loggingService.NeedLoggingIntervalPrecaution(this.targetK7dd.LoggingInterval))
                {
                    var viewModel = new LoggingIntervalPrecautionViewModel();
                    this.modalPopupService.ShowModalPopup(this, viewModel);
                }

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7dd));
            }
        }

        public K7geLoggingIntervals SelectedLoggingIntervalK7ge
        {
            get
            {
                return this.targetK7ge?.LoggingInterval ?? 0;
            }

            // Unlike the K7dd, K6cm and Km setters, this one has no equality check and no
            // precaution popup. Every set stores the value and raises the change.
            set
            {
                if (this.targetK7ge is null)
                {
                    return;
                }

                this.targetK7ge.LoggingInterval = value;

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7ge));
            }
        }

        public K7tmLoggingIntervals SelectedLoggingIntervalK7tm
        {
            get
            {
                return this.targetK7tm?.LoggingInterval ?? 0;
            }

            set
            {
                if (this.targetK7tm is null)
                {
                    return;
                }

                this.targetK7tm.LoggingInterval = value;

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK7tm));
            }
        }

        public K6cmLoggingIntervals SelectedLoggingIntervalK6cm
        {
            get
            {
                return this.targetK6cm?.LoggingInterval ?? 0;
            }

            // Same pattern as the K7dd setter: an unchanged value is ignored, and the service
            // decides whether the precaution popup is shown.
            set
            {
                if (this.targetK6cm is null || this.targetK6cm.LoggingInterval == value)
                {
                    return;
                }

                this.targetK6cm.LoggingInterval = value;

                if (this.loggingService.NeedLoggingIntervalPrecaution(this.targetK6cm.LoggingInterval))
                {
                    var viewModel = new LoggingIntervalPrecautionViewModel();
                    this.modalPopupService.ShowModalPopup(this, viewModel);
                }

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK6cm));
            }
        }

        public K6pmLoggingIntervals SelectedLoggingIntervalK6pm
        {
            get
            {
                return this.targetK6pm?.LoggingInterval ?? 0;
            }

            // Like the K7ge setter, every set stores the value and raises the change without
            // asking the service for a warning.
            set
            {
                if (this.targetK6pm is null)
                {
                    return;
                }

                this.targetK6pm.LoggingInterval = value;

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalK6pm));
            }
        }

        public KmLoggingIntervals SelectedLoggingIntervalKm
        {
            get
            {
                return this.targetKm?.LoggingInterval ?? 0;
            }

            // Same pattern as the K7dd setter, applied to targetKm.
            set
            {
                if (this.targetKm is null || this.targetKm.LoggingInterval == value)
                {
                    return;
                }

                this.targetKm.LoggingInterval = value;

                if (this.loggingService.NeedLoggingIntervalPrecaution(this.targetKm.LoggingInterval))
                {
                    var viewModel = new LoggingIntervalPrecautionViewModel();
                    this.modalPopupService.ShowModalPopup(this, viewModel);
                }

                this.RaisePropertyChanged(nameof(this.SelectedLoggingIntervalKm));
            }
        }

        DelegateCommand startLoggingClickedCommand;

        /// <summary>
        /// CanExecute calls CanStartLogging. As a result, the shown-item indexes are saved and
        /// several properties are raised each time the command's state is evaluated, not only when
        /// Start is clicked.
        /// </summary>
        public DelegateCommand StartLoggingClickedCommand
        {
            get
            {
                if (this.startLoggingClickedCommand is null)
                {
                    this.startLoggingClickedCommand =
                        new DelegateCommand(() => this.OnStartLoggingClicked(), () => this.CanStartLogging());
                }

                return this.startLoggingClickedCommand;
            }
        }

        readonly Guid communicationCancelId = Guid.NewGuid();

        DelegateCommand stopLoggingClickedCommand;

        /// <summary>
        /// Stop is enabled only while the service reports that it is processing.
        /// </summary>
        public DelegateCommand StopLoggingClickedCommand
        {
            get
            {
                if (this.stopLoggingClickedCommand is null)
                {
                    this.stopLoggingClickedCommand =
                        new DelegateCommand(() => this.OnStopLoggingClicked(), () => this.IsLogging);
                }

                return this.stopLoggingClickedCommand;
            }
        }

        /// <summary>
        /// Starts at 0, so the constructor builds the first pair returned by the service.
        /// </summary>
        int selectedLoggingTargetMachineIndex = 0;
        public int SelectedLoggingTargetMachineIndex
        {
            get
            {
                return this.selectedLoggingTargetMachineIndex;
            }

            set
            {
                // The index is stored first because ChangeLoggingTargetSources reads it back
                // through the property to pick the new pair.
                try
                {
                    this.selectedLoggingTargetMachineIndex = value;

                    // The blocking lock is held while the sources are swapped and the lists
                    // rebuilt. During that time UpdateChartUI's TryEnter fails, so a data update
                    // arriving meanwhile skips its redraw instead of mixing the old device's data
                    // into the new lists.
                    lock (this.lockObjectForChartUpdating)
                    {
                        this.ChangeLoggingTargetSources();

                        // CanContinue for the new device is lowered before the rebuild. The
                        // finally raises it again even when the rebuild throws. The exception is
                        // swallowed, so whatever part of the rebuild finished stays in place.
                        this.loggingService.CanContinue = (this.targetMonitoringDevice, false);

                        this.PrepareLoggingTargetItems();
                    }

                    // Notifications are raised outside the lock, after the new sources are in
                    // place. DateTimeRangeText and the names therefore read the new device.
                    this.RaisePropertyChanged(nameof(this.SelectedLoggingTargetMachineIndex));
                    this.RaisePropertyChanged(nameof(this.TargetName));
                    this.RaisePropertyChanged(nameof(this.DateTimeRangeText));
                    this.RaisePropertyChanged(nameof(this.K6cmModel));
                    this.RaisePropertyChanged(nameof(this.TargetMonitoringDeviceName));
                }
                catch (Exception)
                { }
                finally
                { this.loggingService.CanContinue = (this.targetMonitoringDevice, true); }
            }
        }

        /// <summary>
        /// lockObjectForMemoryUsage serializes the out-of-memory check across recording tasks.
        /// lockObjectForChartUpdating is entered with a blocking lock by the index setter and with
        /// TryEnter by UpdateChartUI.
        /// </summary>
        readonly object lockObjectForMemoryUsage = new();
        readonly object lockObjectForChartUpdating = new();

        DelegateCommand openLoggingFileLocationClickedCommand;

        public DelegateCommand OpenLoggingFileLocationClickedCommand
        {
            get
            {
                if (this.openLoggingFileLocationClickedCommand is null)
                {
                    this.openLoggingFileLocationClickedCommand =
                        new DelegateCommand(() => this.OnOpenLoggingFileLocationClicked(), () => this.CanOpenLoggingDataFileLocation);
                }

                return this.openLoggingFileLocationClickedCommand;
            }
        }

        /// <summary>
        /// Recomputed by GetDateTimeRange on every read. Nothing is cached, so only the property
        /// change needs to be raised after new data arrives.
        /// </summary>
        public string DateTimeRangeText { get => this.GetDateTimeRange(); }

        NumberOfShownData selectedNumberOfShownData = NumberOfShownData.All;

        public NumberOfShownData SelectedNumberOfShownData
        {
            get { return this.selectedNumberOfShownData; }
            set { SetProperty(ref this.selectedNumberOfShownData, value); }
        }

        /// <summary>
        /// These three flags compare loggingInfo's target type. They change whenever a picking
        /// popup closes with OK or another pair is selected, which is why those paths raise all
        /// properties.
        /// </summary>
        public bool IsFromAllFeatures { get => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.AllFeatures; }

        public bool IsFromFeaturesAnalysisResults { get => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.FeaturesAnalysisResults; }

        public bool IsFromAlarmSettings { get => this.loggingInfo.LoggingTargetType == LoggingTargetTypes.AlarmSettings; }

        /// <summary>
        /// True once two or more items are shown, two being the number of feature charts. For K6PM
        /// the count runs over shown segments across all sensors. For example, one shown segment in
        /// sensor 0 and one in sensor 1 count 2, which gives true.
        /// </summary>
        public bool IsMaxFeaturesShown
        {
            get
            {
                if (this.DeviceModel == Models.K6PM)
                {
                    int count = 0;
                    foreach (var item in this.LoggingTargetSensorItems)
                    {
                        foreach (var item2 in item.ListSegment)
                        {
                            if (item2.IsShown)
                            {
                                count++;
                            }
                        }
                    }

                    return count >= 2;
                }

                return this.LoggingTargetFeatureItems.Count(x => x.IsShown) >= 2;
            }
        }

        /// <summary>
        /// The same limit applies to status items, which fill at most two status charts.
        /// </summary>
        public bool IsMaxStatusesShown { get => this.LoggingTargetStatusItems.Count(x => x.IsShown) >= 2; }

        DelegateCommand eyeExpanderClickedCommand;

        /// <summary>
        /// Allowed only while not recording. Clicking resets the chart items and redraws them from
        /// the current shown flags.
        /// </summary>
        public DelegateCommand EyeExpanderClickedCommand
        {
            get
            {
                if (this.eyeExpanderClickedCommand is null)
                {
                    this.eyeExpanderClickedCommand =
                        new DelegateCommand(() => this.OnEyeExpanderClicked(), () => !this.IsLogging);
                }

                return this.eyeExpanderClickedCommand;
            }
        }

        /// <summary>
        /// Subscribes to the service events, copies the pairs, makes pair 0 the target and builds
        /// its lists and charts. It needs at least one pair, because indexing an empty list throws.
        /// </summary>
        internal LoggingViewModel(SharedInstanceContainer serviceContainer)
        {
            this.currentDispatcher = Dispatcher.CurrentDispatcher;

            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.loggingService = serviceContainer.GetItem<ILoggingService>();
            // Raising PropertyChanged with null refreshes every binding, covering IsLogging,
            // CanOpenLoggingDataFileLocation and the IsFrom flags in one call.
            this.loggingService.OnIsProcessingChenged += (s, e) => this.RaisePropertyChanged(null);
            this.loggingService.OnLoggingDataUpdated += this.UpdateLoggingData;
            this.dataFileService = serviceContainer.GetItem<IDataFileService>();

            foreach (MachineAndMonitoringDevice item in this.loggingService.GetLoggingTargetMachineAndDevices())
            {
                this.LoggingTargetMachineAndDevices.Add(new LoggingTargetMachineAndDevice(item));
            }

            // Each typed field ends up holding the last device of its model in list order.
            // deviceModel ends as the model of the last pair that matched.
            foreach (LoggingTargetMachineAndDevice item in this.LoggingTargetMachineAndDevices)
            {
                if (item.MonitoringDevice is K7dd k7dd)
                {
                    this.targetK7dd = k7dd;
                    this.deviceModel = Models.K7DD;
                    continue;
                }
                if (item.MonitoringDevice is K7tm k7tm)
                {
                    this.targetK7tm = k7tm;
                    this.deviceModel = Models.K7TM;
                    continue;
                }
                if (item.MonitoringDevice is K7ge k7ge)
                {
                    this.targetK7ge = k7ge;
                    this.deviceModel = Models.K7GE;
                    continue;
                }
                if (item.MonitoringDevice is K6cm k6cm)
                {
                    this.targetK6cm = k6cm;
                    this.deviceModel = Models.K6CM;
                    this.K6cmModel = k6cm.Model;
                    continue;
                }
                if (item.MonitoringDevice is K6pm k6pm)
                {
                    this.targetK6pm = k6pm;
                    this.deviceModel = Models.K6PM;
                    continue;
                }
                if (item.MonitoringDevice is Km km)
                {
                    this.targetKm = km;
                    this.deviceModel = Models.KM;
                    continue;
                }
            }

            // The index is still 0 here. For the model types tested in this chain, deviceModel and
            // the matching typed field are set from pair 0's device.
            var target = this.LoggingTargetMachineAndDevices[this.SelectedLoggingTargetMachineIndex];

            if (target.MonitoringDevice is K7dd k7dd2)
            {
                this.targetK7dd = k7dd2;
                this.deviceModel = Models.K7DD;
            }
            else if (target.MonitoringDevice is K7tm k7tm2)
            {
                this.targetK7tm = k7tm2;
                this.deviceModel = Models.K7TM;
            }
            else if (target.MonitoringDevice is K7ge k7ge2)
            {
                this.targetK7ge = k7ge2;
                this.deviceModel = Models.K7GE;
            }
            else if (target.MonitoringDevice is K6cm k6cm2)
            {
                this.targetK6cm = k6cm2;
                this.deviceModel = Models.K6CM;
                this.K6cmModel = k6cm2.Model;
            }
            else if (target.MonitoringDevice is K6pm k6pm2)
            {
                this.targetK6pm = k6pm2;
                this.deviceModel = Models.K6PM;
            }
            else if (target.MonitoringDevice is Km km2)
            {
                this.targetKm = km2;
                this.deviceModel = Models.KM;
            }

            // Pair 0's sources are read through target.Source. ChangeLoggingTargetSources later
            // reads the same sources straight from the service list for whichever index is chosen.
            this.loggingInfo = target.Source.LoggingInfo;
            this.featuresPickingInfo = target.Source.FeaturesPickingInfo;
            this.targetMachine = target.Machine;
            this.targetMonitoringDevice = target.MonitoringDevice;

            // The first build is wrapped in the same lower-then-raise CanContinue pairing that
            // every later rebuild uses.
            this.loggingService.CanContinue = (this.targetMonitoringDevice, false);
            this.PrepareLoggingTargetItems();
            this.loggingService.CanContinue = (this.targetMonitoringDevice, true);
        }

        /// <summary>
        /// Shows the recording precaution popup. The close handler is attached before showing, and
        /// on close it redraws for the current device through UpdateChartUI, which skips if another
        /// redraw holds the lock.
        /// </summary>
        internal void ShowLoggingPrecaution()
        {
            var viewModel = new LoggingPrecautionViewModel();
            viewModel.CloseRequested += (s, e) => this.UpdateChartUI((this.targetMonitoringDevice, true));
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// Handles every OnLoggingDataUpdated event. First it queues RaiseMonitoringDeviceChanged
        /// for the matching pair on the UI dispatcher and awaits it, so the pair list entry
        /// refreshes for any device. Only then does it decide whether the charts are redrawn.
        /// </summary>
        async void UpdateLoggingData(object sender, (IMonitoringDevice device, bool canContinue) e)
        {
            await this.currentDispatcher.BeginInvoke(new Action(() =>
                    this.LoggingTargetMachineAndDevices.FirstOrDefault(x => x.MonitoringDevice.Id == e.device.Id)?.RaiseMonitoringDeviceChanged()));

            // When the event carries canContinue false, only the pair entry is refreshed and the
            // charts are left as they are.
            if (e.canContinue == false)
            {
                return;
            }

            // Updates for devices other than the selected one stop here. Their data is only
            // charted after that device is selected and its lists are rebuilt.
            if (e.device.Id != this.targetMonitoringDevice.Id)
            {
                return;
            }

            this.UpdateChartUI(e);
        }

        /// <summary>
        /// Redraws without waiting. If the lock is already held by a selection change or another
        /// redraw, the call returns and this update is dropped rather than queued. While it draws,
        /// CanContinue for the device is false; the finally restores true, and exceptions from
        /// drawing are swallowed.
        /// </summary>
        private void UpdateChartUI((IMonitoringDevice device, bool _) e)
        {
            if (Monitor.TryEnter(this.lockObjectForChartUpdating))
            {
                try
                {
                    this.loggingService.CanContinue = (e.device, false);
                    this.UpdateChartData();
                }
                catch (Exception)
                { }
                finally
                {
                    Monitor.Exit(this.lockObjectForChartUpdating);
                    this.loggingService.CanContinue = (e.device, true);
                }
            }
        }

        /// <summary>
        /// Redraws from the current lists without rebuilding them. Order matters:
        /// SetDatesForViewArea reads the time stamps that the two Set...ChartData calls just wrote,
        /// and the chart updates come last so they use the new ranges.
        /// </summary>
        private void UpdateChartData()
        {
            this.SetFeaturesChartData();
            this.ResetLoggingChartViewModelEventSubscription();
            this.SetStatusChartData();
            this.SetDatesForViewArea();
            this.LoggingChartViewModel.UpdateFeaturesCharts();
            this.LoggingChartViewModel.UpdateStatusChart();

            this.RaisePropertyChanged(nameof(this.DateTimeRangeText));
        }

        /// <summary>
        /// Appends without clearing; LoadLoggingTargetItems clears the lists before calling it.
        /// Each branch needs both the model and a non-null typed field. The K6PM branch fills
        /// sensor items instead of feature items.
        /// </summary>
        private void LoadAllLoggingTargetFeatureItems()
        {
            if (this.deviceModel == Models.K7DD && this.targetK7dd is not null)
            {
                foreach (K7ddFeatures item in this.targetK7dd.LoggingTargetK7ddFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(item));
                }
            }
            else if (this.deviceModel == Models.K7TM && this.targetK7tm is not null)
            {
                foreach (K7tmFeatures item in this.targetK7tm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(item));
                }
            }
            else if (this.deviceModel == Models.K7GE && this.targetK7ge is not null)
            {
                foreach (K7geFeatures item in this.targetK7ge.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(item));
                }
            }
            else if (this.deviceModel == Models.K6CM && this.targetK6cm is not null)
            {
                foreach (K6cmFeatures item in this.targetK6cm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(item));
                }
            }
            else if (this.deviceModel == Models.K6PM && this.targetK6pm is not null)
            {
                foreach (K6pmSensorSource item in this.targetK6pm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetSensorItems.Add(new LoggingTargetSensorItem(item));
                }
            }
            else if (this.deviceModel == Models.KM && this.targetKm is not null)
            {
                foreach (KmMeasurements item in this.targetKm.LoggingTargetFeaturesInfo)
                {
                    this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(item));
                }
            }
        }

        /// <summary>
        /// Clears and refills the status list for the current model. K7TM items also carry Key and
        /// ChannelIndex, which SetStatusChartData passes to the K7tm status lookup. KM names come
        /// from KmStatus rather than from the device.
        /// </summary>
        private void LoadLoggingTargetStatusItems()
        {
            this.LoggingTargetStatusItems.Clear();

            if (this.deviceModel == Models.K7DD && this.targetK7dd is not null)
            {
                foreach (var name in this.targetK7dd.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name));
                }
            }
            else if (this.deviceModel == Models.K7TM && this.targetK7tm is not null)
            {
                foreach (var name in this.targetK7tm.GetLoggingTargetStatus())
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name.Name, name.Key, name.ChannelIndex));
                }
            }
            else if (this.deviceModel == Models.K7GE && this.targetK7ge is not null)
            {
                foreach (var name in this.targetK7ge.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name));
                }
            }
            else if (this.deviceModel == Models.K6CM && this.targetK6cm is not null)
            {
                foreach (var name in this.targetK6cm.GetLoggingTargetStatusNames(this.K6cmModel))
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name));
                }
            }
            else if (this.deviceModel == Models.K6PM && this.targetK6pm is not null)
            {
                foreach (var name in this.targetK6pm.GetLoggingTargetStatusNames())
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name));
                }
            }
            else if (this.deviceModel == Models.KM && this.targetKm is not null)
            {
                foreach (var name in KmStatus.GetStatusDetailNames())
                {
                    this.LoggingTargetStatusItems.Add(new LoggingTargetStatusItem(name));
                }
            }
        }

        /// <summary>
        /// Rebuilds the feature or sensor lists according to the target type. All-features takes
        /// the device's own list; analysis results resolves the stored condition ids and positions;
        /// alarm settings keeps the K7dd features that have an alarm entry. Statuses are always
        /// reloaded. Shown flags are not restored here; PrepareLoggingTargetItems does that
        /// separately.
        /// </summary>
        private void LoadLoggingTargetItems()
        {
            this.LoggingTargetFeatureItems.Clear();
            this.LoggingTargetSensorItems.Clear();

            if (this.IsFromAllFeatures)
            {
                this.LoadAllLoggingTargetFeatureItems();
            }
            else if (this.IsFromFeaturesAnalysisResults)
            {
                // Positions count only the results whose IsSelected is true, in list order. For
                // example, with results A (selected), B (not) and C (selected), stored position 1
                // resolves to C. A position at or beyond the selected count gives null from
                // ElementAtOrDefault and is skipped.
                foreach (KeyValuePair<Guid, List<int>> item in this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId)
                {
                    AbnormalCondition? abnormalCondition = this.targetMachine.AbnormalConditions.Items.FirstOrDefault(i => i.Id == item.Key);

                    // A stored id whose condition is no longer on the machine is skipped with all
                    // its positions.
                    if (abnormalCondition is null)
                    {
                        continue;
                    }

                    foreach (int index in item.Value)
                    {
                        FeaturesAnalysisResult? result = abnormalCondition.FeaturesAnalysisResults.Items.Where(x => x.IsSelected).ElementAtOrDefault(index);

                        if (result is not null)
                        {
                            this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(result));
                        }
                    }
                }
            }
            else if (this.IsFromAlarmSettings && this.targetK7dd is not null)
            {
                // The outer loop keeps the order of the device's logging target features. For each
                // feature, the first alarm entry with the same symbol is added and the loop
                // breaks, so a feature without an alarm entry gets no item.
                foreach (K7ddFeatures item in this.targetK7dd.LoggingTargetK7ddFeaturesInfo)
                {
                    foreach (AlarmInfo info in this.targetK7dd.AlarmInfos)
                    {
                        if (item.Symbol == info.Features.Symbol)
                        {
                            this.LoggingTargetFeatureItems.Add(new LoggingTargetFeatureItem(info));
                            break;
                        }
                    }
                }
            }

            this.LoadLoggingTargetStatusItems();
        }

        /// <summary>
        /// Restores IsShown from the positions stored by MemoryShownItemIndexes. Positions only
        /// mark the same items if the lists were rebuilt in the same order. Out-of-range positions
        /// are ignored through ElementAtOrDefault, and a null position list changes nothing.
        /// </summary>
        private void LoadShownItemsCondition()
        {
            if (this.DeviceModel == Models.K6PM)
            {
                if (this.loggingInfo.ShownSensorIndexs is not null)
                {
                    // Each pair is (sensor position, segment position). For example, (1, 0) marks
                    // the first segment of the second sensor.
                    foreach (KeyValuePair<int, int> item in this.loggingInfo.ShownSensorIndexs)
                    {
                        LoggingTargetSensorItem? sensorItem = this.LoggingTargetSensorItems.ElementAtOrDefault(item.Key);

                        LoggingTargetFeatureItem? featuresItem = sensorItem?.ListSegment.ElementAtOrDefault(item.Value);

                        if (featuresItem is not null)
                        {
                            featuresItem.IsShown = true;
                        }
                    }
                }
            }
            else
            {
                if (this.loggingInfo.ShownFeaturesIndexes is not null)
                {
                    foreach (int item in this.loggingInfo.ShownFeaturesIndexes)
                    {
                        LoggingTargetFeatureItem? featuresItem = this.LoggingTargetFeatureItems.ElementAtOrDefault(item);

                        if (featuresItem is not null)
                        {
                            featuresItem.IsShown = true;
                        }
                    }
                }
            }

            if (this.loggingInfo.ShownStatusesIndexes is not null)
            {
                foreach (int item in this.loggingInfo.ShownStatusesIndexes)
                {
                    LoggingTargetStatusItem? item2 = this.LoggingTargetStatusItems.ElementAtOrDefault(item);

                    if (item2 is not null)
                    {
                        item2.IsShown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Full rebuild, used by the constructor and on selection change. It loads the lists,
        /// restores the shown flags and resets the chart items before the usual drawing sequence.
        /// The reset matters because SetFeaturesChartData and SetStatusChartData only write charts
        /// for items they find, so without it a chart no longer shown would keep old data.
        /// </summary>
        private void PrepareLoggingTargetItems()
        {
            this.LoadLoggingTargetItems();

            this.LoadShownItemsCondition();

            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            this.LoggingChartViewModel.SetStatusDefaultValues();

            this.SetFeaturesChartData();
            this.ResetLoggingChartViewModelEventSubscription();
            this.SetStatusChartData();
            this.SetDatesForViewArea();
            this.LoggingChartViewModel.UpdateFeaturesCharts();
            this.LoggingChartViewModel.UpdateStatusChart();
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription per chart item,
        /// however often the drawing sequence runs.
        /// </summary>
        private void ResetLoggingChartViewModelEventSubscription()
        {
            this.LoggingChartViewModel.Features1.PropertyChanged -= this.Features1PropertyChanged;
            this.LoggingChartViewModel.Features1.PropertyChanged += this.Features1PropertyChanged;

            this.LoggingChartViewModel.Features2.PropertyChanged -= this.Features2PropertyChanged;
            this.LoggingChartViewModel.Features2.PropertyChanged += this.Features2PropertyChanged;
        }

        /// <summary>
        /// Formats chart 1's change amount, using the chart's DecimalPlace as the N format
        /// precision. For example, 12.345 with DecimalPlace 1 becomes 12.3 under current culture
        /// separators. double.IsNormal is false for zero, subnormals, NaN and infinities, so a zero
        /// change also shows "-".
        /// </summary>
        private void Features1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoggingChartViewModel.FeaturesChartItem.ValueChangeCalculationResult))
            {
                if (sender is LoggingChartViewModel.FeaturesChartItem item && double.IsNormal(item.ValueChangeCalculationResult))
                {
                    this.LoggingChartViewModel.Features1ChangedAmount = item.ValueChangeCalculationResult.ToString($"N{this.LoggingChartViewModel.Features1.DecimalPlace}");
                    return;
                }

                this.LoggingChartViewModel.Features1ChangedAmount = "-";
            }
        }

        /// <summary>
        /// Applies the same rule to chart 2, writing Features2ChangedAmount with Features2's
        /// DecimalPlace.
        /// </summary>
        private void Features2PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoggingChartViewModel.FeaturesChartItem.ValueChangeCalculationResult))
            {
                if (sender is LoggingChartViewModel.FeaturesChartItem item && double.IsNormal(item.ValueChangeCalculationResult))
                {
                    this.LoggingChartViewModel.Features2ChangedAmount = item.ValueChangeCalculationResult.ToString($"N{this.LoggingChartViewModel.Features2.DecimalPlace}");
                    return;
                }

                this.LoggingChartViewModel.Features2ChangedAmount = "-";
            }
        }

        /// <summary>
        /// Only K7dd and Km pairs open the feature picking popup; for other models the click does
        /// nothing. The model is read from the pair at the selected index, not from deviceModel.
        /// </summary>
        private void OnAllFeaturesClicked()
        {
            var target = this.LoggingTargetMachineAndDevices[this.SelectedLoggingTargetMachineIndex];

            if (target.MonitoringDevice is K7dd)
            {
                this.OnAllFeaturesClickedForK7dd();
                return;
            }
            else if(target.MonitoringDevice is Km)
            {
                this.OnAllFeaturesClickedForKm();
                return;
            }
        }

        /// <summary>
        /// Builds the popup from the K7dd wiring method and the current feature list. The close
        /// handler is attached before the popup is shown.
        /// </summary>
        private void OnAllFeaturesClickedForK7dd()
        {
            if (this.targetK7dd is null)
            {
                return;
            }

            this.featuresPickingViewModel = new FeaturesPickingViewModel(
                this.targetK7dd.WiringMethod,
                this.targetK7dd.LoggingTargetK7ddFeaturesInfo);
            this.featuresPickingViewModel.CloseRequested += this.OnAllFeaturesPickingClosedForK7dd;
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// Builds the popup from the Km phase and wire type, the on/off state of circuits B, C and
        /// D, and the current feature list.
        /// </summary>
        private void OnAllFeaturesClickedForKm()
        {
            if (this.targetKm is null)
            {
                return;
            }

            this.featuresPickingViewModel = new FeaturesPickingViewModel(
                this.targetKm.PhaseAndWireType,
                this.targetKm.CircuitBOnOff,
                this.targetKm.CircuitCOnOff,
                this.targetKm.CircuitDOnOff,
                this.targetKm.LoggingTargetFeaturesInfo);
            this.featuresPickingViewModel.CloseRequested += this.OnAllFeaturesPickingClosedForKm;
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// Acts only on an OK close. The target type switches to all-features even when no service
        /// update follows. If the current or the power-and-frequency group is missing, the update
        /// and list rebuild are skipped but the charts are still reset and redrawn from the
        /// unchanged lists. A missing voltage group is passed on as null.
        /// </summary>
        private void OnAllFeaturesPickingClosedForK7dd(object s, PopupWindowCloseEvnetArgs e)
        {
            if (e?.CloseReason == CloseReasons.Ok)
            {
                this.loggingInfo.LoggingTargetType = LoggingTargetTypes.AllFeatures;

                // Each category reads only its first group. Where and Select are deferred, so
                // IsPicked is read when the service enumerates the sequences, not at this point.
                var pickedVoltageFeatures = this.featuresPickingViewModel.VoltageFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
                var pickedCurrentFeatures = this.featuresPickingViewModel.CurrentFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
                var pickedPowerAndFrequencyFeatures = this.featuresPickingViewModel.PowerAndFrequencyFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);

                if (pickedCurrentFeatures is not null && pickedPowerAndFrequencyFeatures is not null)
                {
                    this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedVoltageFeatures, pickedCurrentFeatures, pickedPowerAndFrequencyFeatures);

                    this.LoadLoggingTargetItems();
                }

                this.LoggingChartViewModel.SetFeaturesDefaultValues();
                this.LoggingChartViewModel.SetStatusDefaultValues();
                this.SetFeaturesChartData();
                this.ResetLoggingChartViewModelEventSubscription();
                this.SetStatusChartData();
                this.SetDatesForViewArea();
                this.LoggingChartViewModel.UpdateFeaturesCharts();
                this.LoggingChartViewModel.UpdateStatusChart();

                // The target type changed, so every binding is refreshed, including the IsFrom
                // flags.
                this.RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Follows the same flow as the K7dd close handler but sends the picks with targetKm to the
        /// service.
        /// </summary>
        private void OnAllFeaturesPickingClosedForKm(object s, PopupWindowCloseEvnetArgs e)
        {
            if (e?.CloseReason == CloseReasons.Ok)
            {
                this.loggingInfo.LoggingTargetType = LoggingTargetTypes.AllFeatures;

                var pickedVoltageFeatures = this.featuresPickingViewModel.VoltageFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
                var pickedCurrentFeatures = this.featuresPickingViewModel.CurrentFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
                var pickedPowerAndFrequencyFeatures = this.featuresPickingViewModel.PowerAndFrequencyFeatures.FirstOrDefault()?
                    .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);

                if (pickedCurrentFeatures is not null && pickedPowerAndFrequencyFeatures is not null)
                {
                    this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetKm, pickedVoltageFeatures, pickedCurrentFeatures, pickedPowerAndFrequencyFeatures);

                    this.LoadLoggingTargetItems();
                }

                this.LoggingChartViewModel.SetFeaturesDefaultValues();
                this.LoggingChartViewModel.SetStatusDefaultValues();
                this.SetFeaturesChartData();
                this.ResetLoggingChartViewModelEventSubscription();
                this.SetStatusChartData();
                this.SetDatesForViewArea();
                this.LoggingChartViewModel.UpdateFeaturesCharts();
                this.LoggingChartViewModel.UpdateStatusChart();

                this.RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Needs a K7dd in targetK7dd. The popup is seeded with the machine's abnormal conditions
        /// and the stored picks, and K7dd's GetDecimalPlace is passed as a method group for the
        /// popup's own formatting.
        /// </summary>
        private void OnFeaturesAnalysisResultsClicked()
        {
            if (this.targetK7dd is null)
            {
                return;
            }

            this.featuresPickingViewModel = new FeaturesPickingViewModel(
                this.targetMachine.AbnormalConditions.Items,
                this.featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId,
                null,
                null,
                this.targetK7dd.GetDecimalPlace);
            this.featuresPickingViewModel.CloseRequested += (s, e) =>
            {
                if (e?.CloseReason == CloseReasons.Ok)
                {
                    this.loggingInfo.LoggingTargetType = LoggingTargetTypes.FeaturesAnalysisResults;

                    // The popup turns its picks into positions using featuresPickingInfo. This is
                    // the same object LoadLoggingTargetItems reads the condition ids and positions
                    // from during the rebuild.
                    var pickedFeaturesIndexes =
                        this.featuresPickingViewModel.MemoryPickedFeatureAnalysisIndexes(this.featuresPickingInfo);
                    this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedFeaturesIndexes);

                    this.LoadLoggingTargetItems();

                    this.LoggingChartViewModel.SetFeaturesDefaultValues();
                    this.LoggingChartViewModel.SetStatusDefaultValues();
                    this.SetFeaturesChartData();
                    this.ResetLoggingChartViewModelEventSubscription();
                    this.SetStatusChartData();
                    this.SetDatesForViewArea();
                    this.LoggingChartViewModel.UpdateFeaturesCharts();
                    this.LoggingChartViewModel.UpdateStatusChart();

                    this.RaisePropertyChanged(null);
                }
            };
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// Seeds the popup with the K7dd alarm infos and feature list. On OK, picks come from the
        /// first alarm-settings group. Without that group, the service update and list rebuild are
        /// skipped, but the target type still becomes alarm settings and the charts redraw.
        /// </summary>
        private void OnAlarmSettingsClicked()
        {
            if (this.targetK7dd is null)
            {
                return;
            }

            this.featuresPickingViewModel = new FeaturesPickingViewModel(
                this.targetK7dd.AlarmInfos,
                this.targetK7dd.LoggingTargetK7ddFeaturesInfo,
                this.targetK7dd.GetDecimalPlace);
            this.featuresPickingViewModel.CloseRequested += (s, e) =>
            {
                if (e?.CloseReason == CloseReasons.Ok)
                {
                    this.loggingInfo.LoggingTargetType = LoggingTargetTypes.AlarmSettings;

                    var pickedAlarmItems = this.featuresPickingViewModel.ItemsByAlarmSettings.FirstOrDefault()?
                        .GroupeItems.Where(x => x.IsPicked).Select(x => x.Features);
                    if (pickedAlarmItems is not null)
                    {
                        this.loggingService.UpdateLoggingTargetFeatures(this.loggingInfo, this.targetK7dd, pickedAlarmItems);

                        this.LoadLoggingTargetItems();
                    }

                    this.LoggingChartViewModel.SetFeaturesDefaultValues();
                    this.LoggingChartViewModel.SetStatusDefaultValues();
                    this.SetFeaturesChartData();
                    this.ResetLoggingChartViewModelEventSubscription();
                    this.SetStatusChartData();
                    this.SetDatesForViewArea();
                    this.LoggingChartViewModel.UpdateFeaturesCharts();
                    this.LoggingChartViewModel.UpdateStatusChart();

                    this.RaisePropertyChanged(null);
                }
            };
            this.modalPopupService.ShowModalPopup(this, this.featuresPickingViewModel);
        }

        /// <summary>
        /// Runs each time the Start command's CanExecute is evaluated. Each run raises the two
        /// limit flags, saves the current shown items into loggingInfo, and raises
        /// CanOpenLoggingDataFileLocation. In this class it is the only caller of
        /// MemoryShownItemIndexes, so the shown choices are saved whenever this runs.
        /// </summary>
        private bool CanStartLogging()
        {
            this.RaisePropertyChanged(nameof(this.IsMaxFeaturesShown));
            this.RaisePropertyChanged(nameof(this.IsMaxStatusesShown));

            this.MemoryShownItemIndexes();
            this.RaisePropertyChanged(nameof(this.CanOpenLoggingDataFileLocation));

            return !this.IsLogging;
        }

        /// <summary>
        /// Starts every device the service lists for recording, not only the selected one. An empty
        /// list returns before PrepareBeforeLogging is called. Clearing isMemoryException lets a
        /// new run show its own alert once.
        /// </summary>
        private void OnStartLoggingClicked()
        {
            var loggingTargetDevices = this.loggingService.GetLoggingTargetDevices();

            if (loggingTargetDevices.Count == 0)
            {
                return;
            }

            this.loggingService.PrepareBeforeLogging(loggingTargetDevices);
            this.isMemoryException = false;

            foreach (var targetDevice in loggingTargetDevices)
            {
                // Each model's interval enum is converted with LoggingInterval.ToTimeSpan. A
                // device of none of these types keeps TimeSpan.Zero.
                TimeSpan interval = TimeSpan.Zero;

                if (targetDevice is K7dd k7dd)
                { interval = LoggingInterval.ToTimeSpan(k7dd.LoggingInterval); }
                else if (targetDevice is K7tm k7tm)
                { interval = LoggingInterval.ToTimeSpan(k7tm.LoggingInterval); }
                else if (targetDevice is K7ge k7ge)
                { interval = LoggingInterval.ToTimeSpan(k7ge.LoggingInterval); }
                else if (targetDevice is K6pm k6pm)
                { interval = LoggingInterval.ToTimeSpan(k6pm.LoggingInterval); }
                else if (targetDevice is K6cm k6cm)
                { interval = LoggingInterval.ToTimeSpan(k6cm.LoggingInterval); }
                else if (targetDevice is Km km)
                { interval = LoggingInterval.ToTimeSpan(km.LoggingInterval); }

                // Each device gets its own task that is not awaited. When StartLogging completes,
                // the task copies the service state into the chart's IsLogging and passes the
                // results to HandleMemoryUsageError, all on a pool thread.
                Task.Run(async () =>
                {
                    CommunicationResults<Exception> results = await this.loggingService.StartLogging(targetDevice, interval);

                    this.LoggingChartViewModel.IsLogging = this.IsLogging;

                    this.HandleMemoryUsageError(results);
                });
            }

            // Set right after the tasks are queued, from the service state at that moment.
            this.LoggingChartViewModel.IsLogging = this.IsLogging;
        }

        private void ShowMemoryUsageAlart()
        {
            var viewModel = new MemoryUsageAlartViewModel();
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// After stopping, the chart's IsLogging is read again, the chart items are reset, and
        /// UpdateChartData redraws directly. This path does not use the lock or the CanContinue
        /// pairing that UpdateChartUI applies.
        /// </summary>
        private void OnStopLoggingClicked()
        {
            this.loggingService.StopLogging();
            this.LoggingChartViewModel.IsLogging = this.IsLogging;

            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            this.LoggingChartViewModel.SetStatusDefaultValues();
            this.UpdateChartData();
        }

        /// <summary>
        /// Reads the pair from the service list rather than LoggingTargetMachineAndDevices, so both
        /// lists must share their order. Only the typed field of the new model is replaced.
        /// DeviceModel is set through the property, and the matching interval property is raised so
        /// the interval selector shows the new device's value.
        /// </summary>
        private void ChangeLoggingTargetSources()
        {
            var target = this.loggingService.GetLoggingTargetMachineAndDevices()[this.SelectedLoggingTargetMachineIndex];

            this.loggingInfo = target.LoggingInfo;
            this.targetMachine = target.Machine;
            this.featuresPickingInfo = target.FeaturesPickingInfo;
            this.targetMonitoringDevice = target.MonitoringDevice;

            // Stays empty for a device of none of the listed types. In that case no interval
            // change is raised, and DeviceModel and the typed fields keep their previous values.
            var changedPropertyName = string.Empty;

            if (target.MonitoringDevice is K7dd k7dd)
            {
                this.targetK7dd = k7dd;
                this.DeviceModel = Models.K7DD;
                changedPropertyName = nameof(this.SelectedLoggingIntervalK7dd);
            }
            else if (target.MonitoringDevice is K7tm k7tm)
            {
                this.targetK7tm = k7tm;
                this.DeviceModel = Models.K7TM;
                changedPropertyName = nameof(this.SelectedLoggingIntervalK7tm);
            }
            else if (target.MonitoringDevice is K7ge k7ge)
            {
                this.targetK7ge = k7ge;
                this.DeviceModel = Models.K7GE;
                changedPropertyName = nameof(this.SelectedLoggingIntervalK7ge);
            }
            else if (target.MonitoringDevice is K6cm k6cm)
            {
                this.targetK6cm = k6cm;
                this.DeviceModel = Models.K6CM;
                this.K6cmModel = k6cm.Model;
                changedPropertyName = nameof(this.SelectedLoggingIntervalK6cm);
            }
            else if (target.MonitoringDevice is K6pm k6pm)
            {
                this.targetK6pm = k6pm;
                this.DeviceModel = Models.K6PM;
                changedPropertyName = nameof(this.SelectedLoggingIntervalK6pm);
            }
            else if (target.MonitoringDevice is Km km)
            {
                this.targetKm = km;
                this.DeviceModel = Models.KM;
                changedPropertyName = nameof(this.SelectedLoggingIntervalKm);
            }

            if (changedPropertyName != string.Empty)
            {
                this.RaisePropertyChanged(changedPropertyName);
            }
        }

        /// <summary>
        /// The device is captured before the popup, so the folder opened when the popup closes
        /// belongs to the device that was current at click time.
        /// </summary>
        private void OnOpenLoggingFileLocationClicked()
        {
            IMonitoringDevice device = this.targetMonitoringDevice;

            var viewModel = new LoggingDataFilePrecautionViewModel();
            this.modalPopupService.ShowModalPopup(this, viewModel);
            viewModel.CloseRequested += (s, e) => this.dataFileService.OpenFileOnWindowsExplorer(this.loggingService.GetLoggingDataLocation(device), false);
        }

        /// <summary>
        /// Uses the time stamps of the current model's device. One stamp gives its short date; two
        /// or more give the first and last entries joined by " - ", which are list positions, not
        /// the minimum and maximum. No stamps or no device give today's date in the fixed
        /// yyyy/MM/dd pattern, where the / is replaced by the culture's date separator.
        /// </summary>
        private string GetDateTimeRange()
        {
            List<DateTime>? list = new List<DateTime>();

            switch (this.deviceModel)
            {
                case Models.K7TM: list = this.targetK7tm?.TimeStamps; break;
                case Models.K7DD: list = this.targetK7dd?.TimeStamps; break;
                case Models.K7GE: list = this.targetK7ge?.TimeStamps; break;
                case Models.K6CM: list = this.targetK6cm?.TimeStamps; break;
                case Models.K6PM: list = this.targetK6pm?.TimeStamps; break;
                case Models.KM: list = this.targetKm?.TimeStamps; break;
            }

            if (list?.Count == 1)
            {
                return list.FirstOrDefault().ToShortDateString();
            }
            else if (list?.Count > 1)
            {
                return list.FirstOrDefault().ToShortDateString() + " - " + list.LastOrDefault().ToShortDateString();
            }
            else
            {
                return DateTime.Today.ToString("yyyy/MM/dd");
            }
        }

        /// <summary>
        /// Saves positions, not identities, of the shown items, and replaces the stored lists each
        /// time. K6PM stores (sensor, segment) pairs, other models a flat list, and statuses are
        /// stored for every model. For example, features A, B and C with B and C shown store [1,
        /// 2].
        /// </summary>
        private void MemoryShownItemIndexes()
        {
            if (this.DeviceModel == Models.K6PM)
            {
                List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>();

                for (int i = 0; i < this.LoggingTargetSensorItems.Count; i++)
                {
                    for (int j = 0; j < this.LoggingTargetSensorItems[i].ListSegment.Count; j++)
                    {
                        if (this.LoggingTargetSensorItems[i].ListSegment[j].IsShown)
                        {
                            list.Add(new(i, j));
                        }
                    }
                }

                this.loggingInfo.ShownSensorIndexs = list;
            }
            else
            {
                List<int> list = new List<int>();

                for (int i = 0; i < this.LoggingTargetFeatureItems.Count; i++)
                {
                    if (this.LoggingTargetFeatureItems[i].IsShown)
                    {
                        list.Add(i);
                    }
                }

                this.loggingInfo.ShownFeaturesIndexes = list;
            }

            // status―――
            List<int> list2 = new List<int>();

            for (int i = 0; i < this.LoggingTargetStatusItems.Count; i++)
            {
                if (this.LoggingTargetStatusItems[i].IsShown)
                {
                    list2.Add(i);
                }
            }

            this.loggingInfo.ShownStatusesIndexes = list2;
        }

        /// <summary>
        /// Takes the first two shown items in list order and fills Features1 and Features2 from
        /// them. With nothing shown it returns without touching the charts. Any exception resets
        /// the feature charts to defaults, so a failure never leaves one chart half-filled.
        /// </summary>
        private void SetFeaturesChartData()
        {
            try
            {
                var portion = new List<LoggingTargetFeatureItem>();

                if (this.DeviceModel == Models.K6PM)
                {
                    foreach (var sensorItem in this.LoggingTargetSensorItems)
                    {
                        foreach (var item in sensorItem.ListSegment)
                        {
                            if (item.IsShown)
                            {
                                portion.Add(item);

                                // This break only leaves the segment loop; the same check after it
                                // leaves the sensor loop as well.
                                if (portion.Count == 2)
                                {
                                    break;
                                }
                            }
                        }

                        if (portion.Count == 2)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var item in this.LoggingTargetFeatureItems)
                    {
                        if (item.IsShown)
                        {
                            portion.Add(item);

                            if (portion.Count == 2)
                            {
                                break;
                            }
                        }
                    }
                }

                if (!portion.Any())
                {
                    return;
                }

                // Alarm levels are written only where a matching threshold is found. Otherwise the
                // values from the last reset remain. The warning level becomes the lower line and
                // the critical level the higher one.
                AlarmInfo? alarm1 = null;
                AlarmInfo? alarm2 = null;
                switch (this.deviceModel)
                {
                    case Models.K7DD:
                        {
                            // The thresholds come from the items themselves, which carry them when
                            // built from analysis results or alarm infos. For all-features items
                            // the alarm levels are not written here.
                            if (this.IsFromFeaturesAnalysisResults || this.IsFromAlarmSettings)
                            {
                                this.LoggingChartViewModel.Features1.LowerAlarmLevel = portion.ElementAtOrDefault(0)?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features1.HigherAlarmLevel = portion.ElementAtOrDefault(0)?.AlarmThresholds?.CriticalLevel;
                                this.LoggingChartViewModel.Features2.LowerAlarmLevel = portion.ElementAtOrDefault(1)?.AlarmThresholds?.WarningLevel;
                                this.LoggingChartViewModel.Features2.HigherAlarmLevel = portion.ElementAtOrDefault(1)?.AlarmThresholds?.CriticalLevel;
                            }

                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetK7dd);
                        }
                        break;
                    case Models.K7TM:
                        {
                            // Runs only after the K7tm alarm settings are complete. The second
                            // lookup receives a null Features when only one item is shown, and
                            // Features2's levels are written only when an alarm info comes back.
                            if (this.targetK7tm?.IsAlarmSettingsCompleted ?? false)
                            {
                                alarm1 = this.targetK7tm.GetAlarmInfo(portion.ElementAtOrDefault(0)?.Features);

                                if (alarm1 is not null)
                                {
                                    this.LoggingChartViewModel.Features1.LowerAlarmLevel = alarm1?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features1.HigherAlarmLevel = alarm1?.AlarmThresholds?.CriticalLevel;
                                }

                                alarm2 = this.targetK7tm.GetAlarmInfo(portion.ElementAtOrDefault(1)?.Features);

                                if (alarm2 is not null)
                                {
                                    this.LoggingChartViewModel.Features2.LowerAlarmLevel = alarm2?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features2.HigherAlarmLevel = alarm2?.AlarmThresholds?.CriticalLevel;
                                }
                            }

                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetK7tm);
                        }
                        break;
                    case Models.K7GE:
                        {
                            // Follows the same rule as K7TM, using the K7ge alarm lookup.
                            if (this.targetK7ge?.IsAlarmSettingsCompleted ?? false)
                            {
                                alarm1 = this.targetK7ge.GetAlarmInfo(portion.ElementAtOrDefault(0)?.Features);

                                if (alarm1 is not null)
                                {
                                    this.LoggingChartViewModel.Features1.LowerAlarmLevel = alarm1?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features1.HigherAlarmLevel = alarm1?.AlarmThresholds?.CriticalLevel;
                                }

                                alarm2 = this.targetK7ge.GetAlarmInfo(portion.ElementAtOrDefault(1)?.Features);

                                if (alarm2 is not null)
                                {
                                    this.LoggingChartViewModel.Features2.LowerAlarmLevel = alarm2?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features2.HigherAlarmLevel = alarm2?.AlarmThresholds?.CriticalLevel;
                                }
                            }

                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetK7ge);
                        }
                        break;
                    case Models.K6CM:
                        {
                            // Follows the same rule, but each item's Features is cast to
                            // K6cmFeatures? before the K6cm lookup.
                            if (this.targetK6cm?.IsAlarmSettingsCompleted ?? false)
                            {
                                alarm1 = this.targetK6cm.GetAlarmInfo((K6cmFeatures?)portion.ElementAtOrDefault(0)?.Features);

                                if (alarm1 is not null)
                                {
                                    this.LoggingChartViewModel.Features1.LowerAlarmLevel = alarm1?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features1.HigherAlarmLevel = alarm1?.AlarmThresholds?.CriticalLevel;
                                }

                                alarm2 = this.targetK6cm.GetAlarmInfo((K6cmFeatures?)portion.ElementAtOrDefault(1)?.Features);

                                if (alarm2 is not null)
                                {
                                    this.LoggingChartViewModel.Features2.LowerAlarmLevel = alarm2?.AlarmThresholds?.WarningLevel;
                                    this.LoggingChartViewModel.Features2.HigherAlarmLevel = alarm2?.AlarmThresholds?.CriticalLevel;
                                }
                            }

                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetK6cm);
                        }
                        break;
                    case Models.K6PM:
                        {
                            // One pass over the alarm infos checks each symbol against both shown
                            // items. If several infos share a symbol, the last one decides the
                            // levels.
                            if ((this.targetK6pm?.IsAlarmSettingsCompleted ?? false) && this.targetK6pm.AlarmInfos is not null && this.targetK6pm.AlarmInfos.Any())
                            {
                                foreach (AlarmInfo info in this.targetK6pm.AlarmInfos)
                                {
                                    if (info.Features.Symbol == portion.ElementAtOrDefault(0)?.Features.Symbol)
                                    {
                                        this.LoggingChartViewModel.Features1.LowerAlarmLevel = info.AlarmThresholds?.WarningLevel;
                                        this.LoggingChartViewModel.Features1.HigherAlarmLevel = info.AlarmThresholds?.CriticalLevel;
                                    }

                                    if (info.Features.Symbol == portion.ElementAtOrDefault(1)?.Features.Symbol)
                                    {
                                        this.LoggingChartViewModel.Features2.LowerAlarmLevel = info.AlarmThresholds?.WarningLevel;
                                        this.LoggingChartViewModel.Features2.HigherAlarmLevel = info.AlarmThresholds?.CriticalLevel;
                                    }
                                }
                            }

                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetK6pm);
                        }
                        break;
                    case Models.KM:
                        {
                            // For KM no alarm levels are written; only the data is copied.
                            this.SetFeaturesChartDataOnAllFeatures(portion, this.targetKm);
                        }
                        break;
                    default:
                        break;

                }

            }
            catch (Exception)
            {
                this.LoggingChartViewModel.SetFeaturesDefaultValues();
            }


        }

        /// <summary>
        /// Fills Status1 and Status2 from the first two shown status items; with none shown it
        /// returns and the status charts stay as they are. K7DD, K6CM and KM statuses are aligned
        /// with the device stamps and are cut by GetLimitedData. K7TM, K7GE and K6PM return values
        /// with stamp indexes, which go through SetStatusTimeStampsAndValues.
        /// </summary>
        private void SetStatusChartData()
        {
            try
            {
                // The Where query runs again on each ElementAtOrDefault call. It never yields
                // null, so the Any check is what ends the method early.
                var portion = this.LoggingTargetStatusItems.Where(x => x.IsShown);

                if (portion is null || !portion.Any())
                {
                    return;
                }

                switch (this.deviceModel)
                {
                    case Models.K7DD:
                        {
                            if (this.targetK7dd is null)
                            { return; }

                            this.LoggingChartViewModel.Status1.Name = portion.ElementAtOrDefault(0)?.Name;
                            // Both status charts use the device's whole time stamp list, limited
                            // the same way as the values.
                            this.LoggingChartViewModel.Status1.Values = this.targetK7dd.K7ddStatuses.GetValues(portion.ElementAtOrDefault(0)?.Name).GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status1.TimeStamps = this.targetK7dd.TimeStamps.GetLimitedData(this.IsLogging);

                            this.LoggingChartViewModel.Status2.Name = portion.ElementAtOrDefault(1)?.Name;
                            this.LoggingChartViewModel.Status2.Values = this.targetK7dd.K7ddStatuses.GetValues(portion.ElementAtOrDefault(1)?.Name).GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status2.TimeStamps = this.targetK7dd.TimeStamps.GetLimitedData(this.IsLogging);
                        }
                        break;
                    case Models.K7TM:
                        {
                            if (this.targetK7tm is null)
                                return;
                            // K7TM items carry Key and ChannelIndex for the lookup. When only one
                            // status is shown, Status2 is left untouched.
                            LoggingTargetStatusItem? status1 = portion.ElementAtOrDefault(0);
                            if (status1 is not null)
                            {
                                this.LoggingChartViewModel.Status1.Name = status1.Name;
                                var valuesSet = this.targetK7tm.Statuses.GetValues(status1.Key, status1.ChannelIndex);
                                this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK7tm?.TimeStamps, valuesSet.timeStampIndexes, valuesSet.values);
                            }
                            LoggingTargetStatusItem? status2 = portion.ElementAtOrDefault(1);
                            if (status2 is not null)
                            {
                                this.LoggingChartViewModel.Status2.Name = status2.Name;
                                var valuesSet = this.targetK7tm.Statuses.GetValues(status2.Key, status2.ChannelIndex);
                                this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK7tm?.TimeStamps, valuesSet.timeStampIndexes, valuesSet.values);
                            }
                        }
                        break;
                    case Models.K7GE:
                        {

                            if (this.targetK7ge is null)
                                return;
                            // Unlike K7TM, Status2 is written even when only one status is shown,
                            // with a null name and the values GetValues returns for it.
                            this.LoggingChartViewModel.Status1.Name = portion.ElementAtOrDefault(0)?.Name;
                            var status1ValueSets = this.targetK7ge.K7geStatuses.GetValues(portion.ElementAtOrDefault(0)?.Name);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK7ge?.TimeStamps, status1ValueSets.timeStampIndexes, status1ValueSets.values);
                            this.LoggingChartViewModel.Status2.Name = portion.ElementAtOrDefault(1)?.Name;
                            var status2ValueSets = this.targetK7ge.K7geStatuses.GetValues(portion.ElementAtOrDefault(1)?.Name);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK7ge?.TimeStamps, status2ValueSets.timeStampIndexes, status2ValueSets.values);

                        }
                        break;
                    case Models.K6CM:
                        {
                            this.LoggingChartViewModel.Status1.Name = portion.ElementAtOrDefault(0)?.Name;
                            this.LoggingChartViewModel.Status1.Values = this.targetK6cm?.K6cmStatuses.GetValues(portion.ElementAtOrDefault(0)?.Name).GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status1.TimeStamps = this.targetK6cm?.TimeStamps.GetLimitedData(this.IsLogging);

                            this.LoggingChartViewModel.Status2.Name = portion.ElementAtOrDefault(1)?.Name;
                            this.LoggingChartViewModel.Status2.Values = this.targetK6cm?.K6cmStatuses.GetValues(portion.ElementAtOrDefault(1)?.Name).GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status2.TimeStamps = this.targetK6cm?.TimeStamps.GetLimitedData(this.IsLogging);
                        }
                        break;
                    case Models.K6PM:
                        {
                            if (this.targetK6pm is null)
                                return;
                            this.LoggingChartViewModel.Status1.Name = portion.ElementAtOrDefault(0)?.Name;
                            var status1ValueSets = this.targetK6pm.K6pmStatuses.GetValues(portion.ElementAtOrDefault(0)?.Name);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status1, this.targetK6pm?.TimeStamps, status1ValueSets.timeStampIndexes, status1ValueSets.values);
                            this.LoggingChartViewModel.Status2.Name = portion.ElementAtOrDefault(1)?.Name;
                            var status2ValueSets = this.targetK6pm.K6pmStatuses.GetValues(portion.ElementAtOrDefault(1)?.Name);
                            this.SetStatusTimeStampsAndValues(this.LoggingChartViewModel.Status2, this.targetK6pm?.TimeStamps, status2ValueSets.timeStampIndexes, status2ValueSets.values);
                        }
                        break;
                    case Models.KM:
                        {
                            if (this.targetKm is null)
                                return;
                            this.LoggingChartViewModel.Status1.Name = portion.ElementAtOrDefault(0)?.Name;
                            this.LoggingChartViewModel.Status1.Values = this.targetKm.KmStatuses?.GetValues(portion.ElementAtOrDefault(0)?.Name).GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status1.TimeStamps = this.targetKm.TimeStamps.GetLimitedData(this.IsLogging);
                            this.LoggingChartViewModel.Status2.Name = portion.ElementAtOrDefault(1)?.Name;
                            this.LoggingChartViewModel.Status2.Values = this.targetKm.KmStatuses?.GetValues(portion.ElementAtOrDefault(1)?.Name).GetLimitedData(this.IsLogging);
                            LoggingChartViewModel.Status2.TimeStamps = this.targetKm.TimeStamps.GetLimitedData(this.IsLogging);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                this.LoggingChartViewModel.SetStatusDefaultValues();
            }
        }

        /// <summary>
        /// Computes one shared visible range from the first and last entries of the Features1,
        /// Features2 and Status1 stamps, so their time axes line up. Nothing happens unless
        /// Features1 has stamps. For example, Features1 from t2 to t9, Features2 from t1 to t8 and
        /// Status1 from t3 to t10 give t1 to t10. Status2's range is not set here.
        /// </summary>
        private void SetDatesForViewArea()
        {
            var firstDate = default(DateTime);
            var lastData = default(DateTime);

            var features1Dates = this.LoggingChartViewModel.Features1.TimeStamps;

            if (features1Dates is not null && features1Dates.Any())
            {
                var status1Dates = this.LoggingChartViewModel.Status1.TimeStamps;

                if (status1Dates is not null && status1Dates.Any())
                {
                    var features2Dates = this.LoggingChartViewModel.Features2.TimeStamps;

                    if (features2Dates is not null && features2Dates.Any())
                    {
                        firstDate = features1Dates.First() < features2Dates.First() ? features1Dates.First() : features2Dates.First();
                        lastData = features1Dates.Last() > features2Dates.Last() ? features1Dates.Last() : features2Dates.Last();
                        firstDate = firstDate < status1Dates.First() ? firstDate : status1Dates.First();
                        lastData = lastData > status1Dates.Last() ? lastData : status1Dates.Last();
                    }
                    else
                    {
                        firstDate = features1Dates.First() < status1Dates.First() ? features1Dates.First() : status1Dates.First();
                        lastData = features1Dates.Last() > status1Dates.Last() ? features1Dates.Last() : status1Dates.Last();
                    }
                }
                else
                {
                    var features2Dates = this.LoggingChartViewModel.Features2.TimeStamps;

                    if (features2Dates is not null && features2Dates.Any())
                    {
                        firstDate = features1Dates.First() < features2Dates.First() ? features1Dates.First() : features2Dates.First();
                        lastData = features1Dates.Last() > features2Dates.Last() ? features1Dates.Last() : features2Dates.Last();
                    }
                    else
                    {
                        this.LoggingChartViewModel.Status1.FirstDateOfViewArea = features1Dates.First();
                        this.LoggingChartViewModel.Status1.LastDateOfViewArea = features1Dates.Last();

                        return;
                    }
                }

                this.LoggingChartViewModel.Features1.FirstDateOfViewArea = firstDate;
                this.LoggingChartViewModel.Features1.LastDateOfViewArea = lastData;
                this.LoggingChartViewModel.Features2.FirstDateOfViewArea = firstDate;
                this.LoggingChartViewModel.Features2.LastDateOfViewArea = lastData;
                this.LoggingChartViewModel.Status1.FirstDateOfViewArea = firstDate;
                this.LoggingChartViewModel.Status1.LastDateOfViewArea = lastData;
            }
        }

        /// <summary>
        /// Finds each shown item's parameter by matching Features.Symbol in the device's
        /// LoggingTargetFeatures, taking the first match. It then copies the name, features,
        /// decimals, stamps and values into Features1 or Features2. A shown item with no matching
        /// parameter leaves its chart as it was, which is why callers reset the charts first.
        /// </summary>
        private void SetFeaturesChartDataOnAllFeatures(List<LoggingTargetFeatureItem> shownTargets, IMonitoringDevice? monitoringDevice)
        {
            LoggingParameter? item1 = monitoringDevice?.LoggingTargetFeatures.FirstOrDefault(x => x.Features.Symbol == shownTargets.ElementAtOrDefault(0)?.Features?.Symbol);
            LoggingParameter? item2 = monitoringDevice?.LoggingTargetFeatures.FirstOrDefault(x => x.Features.Symbol == shownTargets.ElementAtOrDefault(1)?.Features?.Symbol);

            if (item1 != null)
            {
                var targetItem = item1;

                // 全項目特有の処理 K6PM
                if (monitoringDevice is K6pm targetKm6pm && targetKm6pm is not null)
                {
                    // For K6pm, the display name comes from the sensor feature lists. Every match
                    // overwrites it, so the last sensor containing the symbol wins, and with no
                    // match the previous name stays.
                    foreach (var item in targetKm6pm.LoggingTargetFeaturesInfo)
                    {
                        foreach (var of in item.ListFeature)
                        {
                            if (targetItem.Features.Symbol == of.Symbol)
                                this.LoggingChartViewModel.Features1.Name = of?.Name;
                        }
                    }
                }
                else
                {
                    this.LoggingChartViewModel.Features1.Name = targetItem.Features.Name;
                }

                this.LoggingChartViewModel.DeviceModel = deviceModel;
                this.LoggingChartViewModel.Features1.Features = targetItem.Features;
                this.LoggingChartViewModel.Features1.DecimalPlace = targetItem.DecimalPlace;

                // K6cm values have one entry per device stamp, so stamps and values are limited
                // separately and stay aligned. A null result becomes an empty list.
                if (monitoringDevice is K6cm)
                {
                    this.LoggingChartViewModel.Features1.TimeStamps = monitoringDevice.TimeStamps.GetLimitedData(this.IsLogging) ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features1.Values = targetItem.Values.GetLimitedData(this.IsLogging) ?? new List<double>();
                }
                else
                {
                    // For other devices, GetValidData takes the device stamps, the item's stamp
                    // indexes, its values and IsLogging, and returns matched stamps and values; a
                    // null in either becomes an empty list.
                    var valueSets = ChartHelper.GetValidData<double>(monitoringDevice?.TimeStamps, targetItem.TimeStampIndexes, targetItem.Values, this.IsLogging);
                    this.LoggingChartViewModel.Features1.TimeStamps = valueSets.timeStamps ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features1.Values = valueSets.values ?? new List<double>();

                    // For a Km device, the chart also receives whether change calculation applies
                    // and the units returned by GetMeasurementsUnitsIfNeeded. The change results
                    // are then formatted by Features1PropertyChanged.
                    if (monitoringDevice is Km targetKm)
                    {
                        this.LoggingChartViewModel.Features1.ValueChangeCalculationEnabled = KmFeaturesSource.IsChangeCalculationTarget(targetItem.Features);
                        this.LoggingChartViewModel.Features1.Units = targetKm.GetMeasurementsUnitsIfNeeded(targetItem.Features);
                    }
                }
            }

            // Mirrors the steps above for the second shown item and Features2.
            if (item2 != null)
            {
                var targetItem = item2;

                // 全項目特有の処理 K6PM
                if (monitoringDevice is K6pm targetKm6pm && targetKm6pm is not null)
                {
                    foreach (var item in targetKm6pm.LoggingTargetFeaturesInfo)
                    {
                        foreach (var of in item.ListFeature)
                        {
                            if (targetItem.Features.Symbol == of.Symbol)
                                this.LoggingChartViewModel.Features2.Name = of?.Name;
                        }
                    }
                }
                else
                {
                    this.LoggingChartViewModel.Features2.Name = targetItem.Features.Name;
                }

                this.LoggingChartViewModel.DeviceModel = deviceModel;
                this.LoggingChartViewModel.Features2.Features = targetItem.Features;
                this.LoggingChartViewModel.Features2.DecimalPlace = targetItem.DecimalPlace;

                if (monitoringDevice is K6cm)
                {
                    this.LoggingChartViewModel.Features2.TimeStamps = monitoringDevice.TimeStamps.GetLimitedData(this.IsLogging) ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features2.Values = targetItem.Values.GetLimitedData(this.IsLogging) ?? new List<double>();
                }
                else
                {
                    var valueSets = ChartHelper.GetValidData<double>(monitoringDevice?.TimeStamps, targetItem.TimeStampIndexes, targetItem.Values, this.IsLogging);
                    this.LoggingChartViewModel.Features2.TimeStamps = valueSets.timeStamps ?? new List<DateTime>();
                    this.LoggingChartViewModel.Features2.Values = valueSets.values ?? new List<double>();

                    if (monitoringDevice is Km targetKm)
                    {
                        this.LoggingChartViewModel.Features2.ValueChangeCalculationEnabled = KmFeaturesSource.IsChangeCalculationTarget(targetItem.Features);
                        this.LoggingChartViewModel.Features2.Units = targetKm.GetMeasurementsUnitsIfNeeded(targetItem.Features);
                    }
                }
            }
        }

        /// <summary>
        /// With no values, both lists are emptied. With stamp indexes, GetValidData matches each
        /// value to the stamp its index points to. Without indexes, the stamps and values are taken
        /// one to one, each limited by GetLimitedData, and a null result becomes an empty list.
        /// </summary>
        private void SetStatusTimeStampsAndValues(LoggingChartViewModel.StatusChartItem item, List<DateTime>? timeStamps, IEnumerable<int>? timeStampIndexes, IEnumerable<int> values)
        {
            if (!values.Any())
            {
                item.TimeStamps = new List<DateTime>();
                item.Values = new List<int>();
                return;
            }

            if (timeStampIndexes.Any())
            {
                var valueSets = ChartHelper.GetValidData<int>(timeStamps, timeStampIndexes, values, this.IsLogging);
                item.TimeStamps = valueSets.timeStamps ?? new List<DateTime>();
                item.Values = valueSets.values ?? new List<int>();
            }
            else
            {
                item.TimeStamps = timeStamps.GetLimitedData(this.IsLogging) ?? new List<DateTime>();
                item.Values = values.GetLimitedData(this.IsLogging)?? new List<int>();
            }
        }

        /// <summary>
        /// Resets the chart items before redrawing, so a chart whose item was switched off falls
        /// back to defaults instead of keeping its old data.
        /// </summary>
        private void OnEyeExpanderClicked()
        {
            this.LoggingChartViewModel.SetFeaturesDefaultValues();
            this.LoggingChartViewModel.SetStatusDefaultValues();
            this.UpdateChartData();
        }

        /// <summary>
        /// Cleared at each start. The first out-of-memory result sets it, so only one alert shows
        /// per run even when several devices report the error.
        /// </summary>
        bool isMemoryException = false;

        /// <summary>
        /// Called from the recording tasks on pool threads. The lock makes the check and set one
        /// step, so two devices failing together still show a single alert. It returns true once
        /// any task in the current run has reported OutOfMemoryException.
        /// </summary>
        private bool HandleMemoryUsageError(CommunicationResults<Exception> results)
        {
            lock (this.lockObjectForMemoryUsage)
            {
                if (!this.isMemoryException && results.Option is OutOfMemoryException)
                {
                    this.isMemoryException = true;
                    this.ShowMemoryUsageAlart();
                    return true;
                }
            }

            return this.isMemoryException;
        }
    }
}
