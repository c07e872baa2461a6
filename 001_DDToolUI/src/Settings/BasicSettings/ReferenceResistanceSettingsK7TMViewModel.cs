/*
 * Runs the reference resistance registration page for a K7tm monitoring device with one or two
 * displayed channels. It binds channel settings to the UI, reads and writes them through the
 * device communication service, and drives a polled registration sequence. Each edit goes to the
 * device model's channel parameters, either at once or after a confirmation popup, and clears
 * settingsMatchToDevice until a read or write succeeds. Starting registration runs the
 * PreOperation checks and sends the start request. MainOperation then polls each target channel on
 * a worker thread through phase 0 and phase 1, appending monitor values to per-channel chart data.
 * Per-channel progress lives in K7tmChannelParameter flags and wait times, while
 * IsStopRegistration, set by the stop command or a timeout, ends the loop and freezes further
 * status changes.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.MachineConditionData;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Application.ReferenceRegistanceRegistrationService;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.K7TM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Properties;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System.ComponentModel.Design;
using System.Windows.Threading;
using static DDTool.UI.Settings.BasicSettings.ReferenceResistanceSettingsK7TMViewModel;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// SetDefaultValues, OnReadClicked, OnWriteClicked and CanForward of ISettingsPageViewModel are
    /// implemented explicitly, so they are reachable only through that interface. OnLoaded, the
    /// commands and the chart properties are public members bound or called directly.
    /// </summary>
    internal class ReferenceResistanceSettingsK7TMViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {

        private readonly IModalPopupService modalPopupService;

        private readonly IProjectService projectService;

        private readonly IMonitoringDeviceService monitoringDeviceService;

        private readonly IMachineConditionDataService machineConditionDataService;

        /// <summary>
        /// SetMonitorDataOnRegistrationToChart uses this to rebuild charts on the dispatcher
        /// thread, because that method is reached from the Task.Run loop in MainOperation.
        /// </summary>
        private IDispatcherWrapper MainThreadDispatcher;

        private readonly IK7tmCommunicationService communicationService;

        private readonly IReferenceRegistanceRegistrationService referenceRegistanceRegistrationService;


        /// <summary>
        /// Key into the project's MachineAndMonitoringDevices, used in the constructor to find the
        /// K7tm device.
        /// </summary>
        private readonly Guid machineAndDeviceId;


        /// <summary>
        /// One id for the lifetime of this view model, passed to every direct communication call of
        /// the registration sequence: status reads, register reads, and the start and stop
        /// requests. Read and write of settings instead get their id from CommunicationViewModel.
        /// </summary>
        private readonly Guid communicationCancelId = Guid.NewGuid();


        /// <summary>
        /// Every bound property reads and writes this model directly. The two properties below are
        /// the same object seen through IMonitoringDevice and IModbusRtuSlave, which supply the IP
        /// address, the trigger-completed flag and the slave address, cast to byte for each call.
        /// </summary>
        private readonly K7tm device;
        private IMonitoringDevice MonitoringDevice => device;
        private IModbusRtuSlave ModbusRtuSlave => device;


        private readonly CommunicationViewModel communicationViewModel;

        public List<LoggingParameter> TargetFeatureItems { get; set; } = new();


        /// <summary>
        /// One reused popup instance; the NotifyCancelationFor methods set its Msg before showing
        /// it for the not-running, parameter-mismatch and already-evaluating cases.
        /// </summary>
        private readonly NotifyReferenceResistanceSettingsViewModel notifySettingsViewModel;



        /// <summary>
        /// True only after a read or write succeeded with no setting edited since. It is the
        /// CanExecute of StartRegistrationCommand and one half of CanForward.
        /// </summary>
        public bool settingsMatchToDevice = false;

        private bool enableUIControl = true;

        /// <summary>
        /// Raised with the new value each time EnableUIControl is set, even when the value did not
        /// change.
        /// </summary>
        public event EventHandler<bool>? EnableUIControlChanged;

        private bool isRegistrationProcessing;

        /// <summary>
        /// Cleared when registration starts, and set by the stop command or by a timeout in
        /// SetTimeOutResults. The polling loop, OrderRegistrationStartAndSetCommResults,
        /// SetRegistrationResults and the NotifyCancelationFor methods all check it.
        /// </summary>
        private bool IsStopRegistration { get; set; }

        public bool EnableUIControl
        {
            get => enableUIControl;
            set
            {
                enableUIControl = value;
                RaisePropertyChanged(nameof(EnableUIControl));
                EnableUIControlChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Setting this also sets EnableUIControl to the opposite value, so controls stay disabled
        /// for as long as registration is marked as processing.
        /// </summary>
        public bool IsRegistrationProcessing
        {
            get => isRegistrationProcessing;
            set
            {
                isRegistrationProcessing = value;
                EnableUIControl = !value;
                RaisePropertyChanged(nameof(IsRegistrationProcessing));
            }
        }

        /// <summary>
        /// Created anew by each start command and cancelled by the stop command.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSrc;

        /// <summary>
        /// Register address to value map, filled by ReadInitialSettingParamerter and read by
        /// NotifyCancelationForParameterMisMatch.
        /// </summary>
        private Dictionary<ushort, ushort> initialParamertersSettings = new();

        /// <summary>
        /// Register address to value map, filled by ReadAdjustmentParamerter with each target
        /// channel's six-register block.
        /// </summary>
        private Dictionary<ushort, ushort> adjustmentParamertersSettings = new();

        bool ISettingsPageViewModel.CanForward => CanForward();


        private List<K7tmChannelParameter>? channelParameters;

        /// <summary>
        /// Never returns null; before the first assignment an empty list is returned. OnLoaded and
        /// SetRegistrationResults fill it from GetChannelParameters, so a single-channel device
        /// shows only its first channel.
        /// </summary>
        public List<K7tmChannelParameter> ChannelParameters
        {
            get
            {
                return channelParameters ?? new List<K7tmChannelParameter>();
            }
            set
            {
                SetProperty(ref channelParameters, value, nameof(ChannelParameters));
            }
        }

        private int selectedChannelIndex;
        public int SelectedChannelIndex
        {
            get
            {
                return selectedChannelIndex;
            }
            set
            {
                SetProperty(ref selectedChannelIndex, value, nameof(SelectedChannelIndex));
            }
        }

        /// <summary>
        /// Reads and writes the user's selection, IsRegistrationTarget, on the device.
        /// IsRegistrationTargetOnEvaluating is the working copy made at start, which the sequence
        /// clears channel by channel as each one ends.
        /// </summary>
        public bool RegisterResistanceCH1
        {
            get
            {
                return device.ChannelParameters[0].IsRegistrationTarget;
            }
            set
            {
                device.ChannelParameters[0].IsRegistrationTarget = value;
                RaisePropertyChanged(nameof(RegisterResistanceCH1));
            }
        }

        public bool RegisterResistanceCH2
        {
            get
            {
                return device.ChannelParameters[1].IsRegistrationTarget;
            }
            set
            {
                device.ChannelParameters[1].IsRegistrationTarget = value;
                RaisePropertyChanged(nameof(RegisterResistanceCH2));
            }
        }

        /// <summary>
        /// The setters below share one pattern. A changed value first resets the channel's
        /// registration status to None, which also clears its working target flag. The monitoring
        /// device service then decides whether the change needs confirmation. If it does, a popup
        /// is shown and the value is applied only in OnConfirmationClosed; otherwise it is written
        /// to the device model at once.
        /// </summary>
        public MovingAverageRange SelectedResistanceMovingAverage_CH1
        {
            get
            {
                return device.ChannelParameters[0].ResistanceValueMovingAverageCount;
            }
            set
            {
                // Compared with the current device value. Setting the same value skips the status
                // reset but still runs the confirmation check.
                if (value != SelectedResistanceMovingAverage_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0];
                // For K7tmChannelParameter members the service gets the property name and the
                // channel parameter object. No channel index is passed on, so a confirmed
                // moving-average change, like a direct one, does not redraw the chart.
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.ResistanceValueMovingAverageCount), value, targetObj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.ResistanceValueMovingAverageCount), value, targetObj);
                    return;
                }
                targetObj.ResistanceValueMovingAverageCount = value;
                // An applied edit marks the page as out of sync with the device. That disables
                // StartRegistrationCommand and, unless trigger settings are already completed,
                // CanForward.
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public MovingAverageRange SelectedResistanceMovingAverage_CH2
        {
            get
            {
                return device.ChannelParameters[1].ResistanceValueMovingAverageCount;
            }
            set
            {
                if (value != SelectedResistanceMovingAverage_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1];
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.ResistanceValueMovingAverageCount), value, targetObj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.ResistanceValueMovingAverageCount), value, targetObj);
                    return;
                }
                targetObj.ResistanceValueMovingAverageCount = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter NormalFluctuationDeviation_CH1
        {
            get
            {
                return device.ChannelParameters[0].NormalFluctuationDeviation;
            }
        }
        /// <summary>
        /// Quantity settings are edited as doubles through ValueAsDecimal and applied with
        /// QuantityParameter.SetValue. The channel's chart is then rebuilt, which re-reads its
        /// alarm levels from the device.
        /// </summary>
        public double SelectedNormalFluctuationDeviation_CH1
        {
            get
            {
                return device.ChannelParameters[0].NormalFluctuationDeviation.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedNormalFluctuationDeviation_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0].NormalFluctuationDeviation;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    // For a QuantityParameter the popup path gets the setter name SetValue, the
                    // value type double and channel index 0. After an Ok, OnConfirmationClosed can
                    // call SetValue on the object and redraw the first channel's chart.
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 0);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(0);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }
        public QuantityParameter NormalFluctuationDeviation_CH2
        {
            get
            {
                return device.ChannelParameters[1].NormalFluctuationDeviation;
            }
        }
        public double SelectedNormalFluctuationDeviation_CH2
        {
            get
            {
                return device.ChannelParameters[1].NormalFluctuationDeviation.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedNormalFluctuationDeviation_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1].NormalFluctuationDeviation;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 1);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(1);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter MeasurementVoltageLowerLimitValue_CH1
        {
            get
            {
                return device.ChannelParameters[0].MeasurementVoltageLowerLimitValue;
            }
        }
        public double SelectedMeasurementVoltageLowerLimitValue_CH1
        {
            get
            {
                return device.ChannelParameters[0].MeasurementVoltageLowerLimitValue.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedMeasurementVoltageLowerLimitValue_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0].MeasurementVoltageLowerLimitValue;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 0);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(0);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter MeasurementVoltageLowerLimitValue_CH2
        {
            get
            {
                return device.ChannelParameters[1].MeasurementVoltageLowerLimitValue;
            }
        }
        public double SelectedMeasurementVoltageLowerLimitValue_CH2
        {
            get
            {
                return device.ChannelParameters[1].MeasurementVoltageLowerLimitValue.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedMeasurementVoltageLowerLimitValue_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1].MeasurementVoltageLowerLimitValue;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 1);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(1);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter MeasurementCurrentLowerLimitValue_CH1
        {
            get
            {
                return device.ChannelParameters[0].MeasurementCurrentLowerLimitValue;
            }
        }
        public double SelectedMeasurementCurrentLowerLimitValue_CH1
        {
            get
            {
                return device.ChannelParameters[0].MeasurementCurrentLowerLimitValue.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedMeasurementCurrentLowerLimitValue_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0].MeasurementCurrentLowerLimitValue;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 0);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(0);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter MeasurementCurrentLowerLimitValue_CH2
        {
            get
            {
                return device.ChannelParameters[1].MeasurementCurrentLowerLimitValue;
            }
        }
        public double SelectedMeasurementCurrentLowerLimitValue_CH2
        {
            get
            {
                return device.ChannelParameters[1].MeasurementCurrentLowerLimitValue.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedMeasurementCurrentLowerLimitValue_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1].MeasurementCurrentLowerLimitValue;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 1);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(1);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public MovingAverageRange SelectedPowerMovingAverageCount_CH1
        {
            get
            {
                return device.ChannelParameters[0].PowerMovingAverageCount;
            }
            set
            {
                if (value != SelectedPowerMovingAverageCount_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0];
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.PowerMovingAverageCount), value, targetObj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.PowerMovingAverageCount), value, targetObj);
                    return;
                }
                targetObj.PowerMovingAverageCount = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }


        public MovingAverageRange SelectedPowerMovingAverageCount_CH2
        {
            get
            {
                return device.ChannelParameters[1].PowerMovingAverageCount;
            }
            set
            {
                if (value != SelectedPowerMovingAverageCount_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1];
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.PowerMovingAverageCount), value, targetObj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.PowerMovingAverageCount), value, targetObj);
                    return;
                }
                targetObj.PowerMovingAverageCount = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter PowerStabilizationRange_CH1
        {
            get
            {
                return device.ChannelParameters[0].PowerStabilizationRange;
            }
        }
        public double SelectedPowerStabilizationRange_CH1
        {
            get
            {
                return device.ChannelParameters[0].PowerStabilizationRange.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedPowerStabilizationRange_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0].PowerStabilizationRange;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 0);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(0);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter PowerStabilizationRange_CH2
        {
            get
            {
                return device.ChannelParameters[1].PowerStabilizationRange;
            }
        }
        public double SelectedPowerStabilizationRange_CH2
        {
            get
            {
                return device.ChannelParameters[1].PowerStabilizationRange.ValueAsDecimal;
            }
            set
            {
                if (value != SelectedPowerStabilizationRange_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1].PowerStabilizationRange;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.ValueAsDecimal), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.ValueAsDecimal), value, targetObj, nameof(QuantityParameter.SetValue), typeof(double), 1);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(1);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter TemperatureStabilizationRange_CH1
        {
            get
            {
                return device.ChannelParameters[0].TemperatureStabilizationRange;
            }
        }
        /// <summary>
        /// Unlike the other quantities, this one is edited as an int through
        /// QuantityParameter.Value, and the confirmation path is told to call SetValue with
        /// typeof(int).
        /// </summary>
        public int SelectedTemperatureStabilizationRange_CH1
        {
            get
            {
                return device.ChannelParameters[0].TemperatureStabilizationRange.Value;
            }
            set
            {
                if (value != SelectedTemperatureStabilizationRange_CH1)
                {
                    SetRegistrationResults(0, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[0].TemperatureStabilizationRange;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, targetObj, nameof(QuantityParameter.SetValue), typeof(int), 0);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(0);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        public QuantityParameter TemperatureStabilizationRange_CH2
        {
            get
            {
                return device.ChannelParameters[1].TemperatureStabilizationRange;
            }
        }
        public int SelectedTemperatureStabilizationRange_CH2
        {
            get
            {
                return device.ChannelParameters[1].TemperatureStabilizationRange.Value;
            }
            set
            {
                if (value != SelectedTemperatureStabilizationRange_CH2)
                {
                    SetRegistrationResults(1, K7tmRegistrationStatus.None);
                }
                var targetObj = device.ChannelParameters[1].TemperatureStabilizationRange;
                if (monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, targetObj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, targetObj, nameof(QuantityParameter.SetValue), typeof(int), 1);
                    return;
                }
                targetObj.SetValue(value);
                settingsMatchToDevice = false;
                OnChangeChartEvent(1);
                RaisePropertyChanged(nameof(ISettingsPageViewModel.CanForward));
            }
        }

        private DelegateCommand? startRegistrationCommand;
        /// <summary>
        /// Created once on first access. Its CanExecute is settingsMatchToDevice, so registration
        /// can start only after a successful read or write with no later edits.
        /// </summary>
        public DelegateCommand StartRegistrationCommand
        {
            get
            {
                startRegistrationCommand ??= new DelegateCommand(
                    () => OnStartRegistrationCommand(),
                    () => settingsMatchToDevice);
                return startRegistrationCommand;
            }
        }

        private DelegateCommand? stopRegistrationCommand;
        /// <summary>
        /// Always executable, so stop can be pressed whether or not registration is running.
        /// </summary>
        public DelegateCommand StopRegistrationCommand
        {
            get
            {
                stopRegistrationCommand ??= new DelegateCommand(
                    () => OnStopRegistrationCommand(),
                    () => true);
                return stopRegistrationCommand;
            }
        }

        /// <summary>
        /// Channels are passed to IsTemperatureMethod as 1 and 2, while ChannelParameters is
        /// indexed from 0 throughout this class.
        /// </summary>
        public bool CH1TemperatureMethod
        {
            get => device.IsTemperatureMethod(1);
        }
        public bool CH2TemperatureMethod
        {
            get => device.IsTemperatureMethod(2);
        }

        public bool ShowCH2
        {
            get => device.IsTwoCH;
        }

        /// <summary>
        /// Candidates for the secondary chart: each evaluation target feature of the channel except
        /// the one whose symbol body is "RRVCR", which the main chart shows. A new list is built on
        /// every read.
        /// </summary>
        public IReadOnlyList<LoggingParameter> OtherTargetFeatureItems1
        {
            get => device.ChannelParameters[0].EvaluationTargetFeatures.Where(x => x.Features.Symbol.Body != "RRVCR").ToList();
        }
        public IReadOnlyList<LoggingParameter> OtherTargetFeatureItems2
        {
            get => device.ChannelParameters[1].EvaluationTargetFeatures.Where(x => x.Features.Symbol.Body != "RRVCR").ToList();
        }

        private LoggingParameter? selectedOtherFeatureItem1;

        /// <summary>
        /// A non-null selection rebuilds the first channel's secondary chart at once. Setting null
        /// leaves the chart as it was.
        /// </summary>
        public LoggingParameter? SelectedOtherFeatureItem1
        {
            get => selectedOtherFeatureItem1;
            set
            {
                SetProperty(ref selectedOtherFeatureItem1, value, nameof(SelectedOtherFeatureItem1));
                if (value != null)
                {
                    SetOtherFeatureChart(0);
                }
                RaisePropertyChanged(nameof(SelectedOtherFeatureItem1));
            }
        }
        private LoggingParameter? selectedOtherFeatureItem2;

        public LoggingParameter? SelectedOtherFeatureItem2
        {
            get => selectedOtherFeatureItem2;
            set
            {
                SetProperty(ref selectedOtherFeatureItem2, value, nameof(SelectedOtherFeatureItem2));
                if (value != null)
                {
                    SetOtherFeatureChart(1);
                }
                RaisePropertyChanged(nameof(SelectedOtherFeatureItem2));
            }
        }

        /// <summary>
        /// The chart items bound by the view. OnChangeChartEvent first replaces them with fresh
        /// instances through these setters and then fills the new objects.
        /// </summary>
        private FeaturesResistanceChartItem features1 = new FeaturesResistanceChartItem();
        public FeaturesResistanceChartItem Features1
        {
            get => features1;
            set
            {
                SetProperty(ref features1, value, nameof(Features1));
            }
        }
        private FeaturesResistanceChartItem otherFeatures1 = new FeaturesResistanceChartItem();
        public FeaturesResistanceChartItem OtherFeatures1
        {
            get => otherFeatures1;
            set
            {
                SetProperty(ref otherFeatures1, value, nameof(OtherFeatures1));
            }
        }

        private FeaturesResistanceChartItem features2 = new FeaturesResistanceChartItem();
        public FeaturesResistanceChartItem Features2
        {
            get => features2;
            set
            {
                SetProperty(ref features2, value, nameof(Features2));
            }
        }

        private FeaturesResistanceChartItem otherFeatures2 = new FeaturesResistanceChartItem();
        public FeaturesResistanceChartItem OtherFeatures2
        {
            get => otherFeatures2;
            set
            {
                SetProperty(ref otherFeatures2, value, nameof(OtherFeatures2));
            }
        }




        /// <summary>
        /// Resolves every service from the shared container, so each must be registered there.
        /// Without an injected dispatcher it wraps Dispatcher.CurrentDispatcher, the dispatcher of
        /// the constructing thread, so construction on the UI thread is what lets later chart
        /// updates reach it.
        /// </summary>
        internal ReferenceResistanceSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, IDispatcherWrapper? dispatcherWrapper = null)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.machineConditionDataService = serviceContainer.GetItem<IMachineConditionDataService>();
            communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();
            referenceRegistanceRegistrationService = serviceContainer.GetItem<IReferenceRegistanceRegistrationService>();

            MainThreadDispatcher = dispatcherWrapper ?? new DispatcherWrapper(Dispatcher.CurrentDispatcher);

            this.machineAndDeviceId = machineAndDeviceId;
            // Throws ArgumentNullException when the id is unknown or its monitoring device is not
            // a K7tm.
            K7tm deviceObj = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7tm
               ?? throw new ArgumentNullException();
            device = deviceObj;
            communicationViewModel = new CommunicationViewModel(serviceContainer, deviceObj);
            notifySettingsViewModel = new NotifyReferenceResistanceSettingsViewModel();

        }
        /// <summary>
        /// SetDefaultValuesToReferenceResistanceSettings reports whether anything changed. Only
        /// then is the page marked out of sync, trigger settings marked incomplete and both charts
        /// rebuilt. All bindings refresh either way.
        /// </summary>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            if (device.SetDefaultValuesToReferenceResistanceSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                OnChangeChartEvent(0);
                OnChangeChartEvent(1);

            }
            RaisePropertyChanged(null);

        }

        /// <summary>
        /// Reads the device's settings into the device model through CommunicationViewModel, which
        /// supplies the cancel id. On failure the page stays out of sync, trigger settings are
        /// marked incomplete and nothing is refreshed. On success the page is in sync, both charts
        /// are rebuilt and every binding refreshes.
        /// </summary>
        async void ISettingsPageViewModel.OnReadClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                async (cancelId) =>
                {
                    return await communicationService.ReadReferenceResistanceSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, device, cancelId);
                });
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }
            settingsMatchToDevice = true;
            OnChangeChartEvent(0);
            OnChangeChartEvent(1);
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// Same flow as the read, sending the model's values to the device. Charts are not rebuilt
        /// because the model itself did not change.
        /// </summary>
        async void ISettingsPageViewModel.OnWriteClicked()
        {
            var results = await communicationViewModel.ShowCommunicatingWith(
                async (cancelId) =>
                {
                    return await communicationService.WriteReferenceResistanceSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, device, cancelId);
                });
            if (results.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }
        /// <summary>
        /// The page may advance when the settings shown match the device and every valid channel is
        /// registered. It may also advance regardless of both when trigger settings are already
        /// marked completed.
        /// </summary>
        private bool CanForward()
        {
            return (settingsMatchToDevice && device.AllValidChannelRegistrated()) || MonitoringDevice.IsTriggerSettingsCompleted;
        }



        /// <summary>
        /// The default channelIndex of -1 means no chart refresh after confirmation. The popup is
        /// built for the Trigger page and the K7TM model, and its close handler forwards every
        /// argument to OnConfirmationClosed.
        /// </summary>
        private void ShowSettingsConfirmation<T>(string propertyName, object value, object? obj = null, string? setMethodName = null, Type? valueType = null, int channelIndex = -1)
        {
            var popupVM = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger);
            popupVM.ModelDevice = Models.K7TM;
            popupVM.CloseRequested += (s, e) =>
            {
                OnConfirmationClosed<T>(e, propertyName, value, obj, setMethodName, valueType, channelIndex);
            };
            modalPopupService.ShowModalPopup(this, popupVM);

        }

        public void OnConfirmationClosed<T>(PopupWindowCloseEvnetArgs args, string propertyName, object value, object? obj, string? setMethodName, Type? valueType, int channelIndex = -1)
        {
            // Only an Ok close applies the edit. Any other close just refreshes all bindings, so
            // controls fall back to the value the device model still holds.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                monitoringDeviceService.ModifyTriggerSettingsObject<T>(device, propertyName, value, obj, setMethodName, valueType);
                settingsMatchToDevice = false;
                RaisePropertyChanged("CanForward");
                // Only indexes 0 and 1 have charts; the -1 passed for moving-average edits skips
                // this.
                if (channelIndex == 0 || channelIndex == 1)
                {
                    OnChangeChartEvent(channelIndex);
                }
            }
            RaisePropertyChanged(null);
        }


        /// <summary>
        /// Steps in order: mark processing, which disables the UI, clear the stop flag and
        /// trigger-completed flag, then reset the selected channels' statuses. Next it copies the
        /// selections into the working target flags and runs PreOperation. If that passes, it
        /// prepares the device model, sends the start request, clears and rebuilds the charts, and
        /// awaits the polling loop.
        /// </summary>
        private async void OnStartRegistrationCommand()
        {
            _cancellationTokenSrc = new CancellationTokenSource();
            IsRegistrationProcessing = true;
            IsStopRegistration = false;
            device.IsTriggerSettingsCompleted = false;

            // Resetting to None also clears IsRegistrationTargetOnEvaluating, which is why the
            // selections are copied into it only after these two calls.
            if (RegisterResistanceCH1)
            {
                SetRegistrationResults(0, K7tmRegistrationStatus.None);
            }
            if (RegisterResistanceCH2)
            {
                SetRegistrationResults(1, K7tmRegistrationStatus.None);
            }

            device.ChannelParameters[0].IsRegistrationTargetOnEvaluating = RegisterResistanceCH1;
            device.ChannelParameters[1].IsRegistrationTargetOnEvaluating = RegisterResistanceCH2;


            var preOperationResult = await PreOperation();
            // An error or cancellation clears IsRegistrationProcessing and re-enables the UI. An
            // already-evaluating channel leaves it true.
            if (preOperationResult != 1)
            {
                IsRegistrationProcessing = preOperationResult == 2;
                return;
            }


            // Called only once every check passed and before any start request is sent.
            device.InitializeRegistrationCondition();
            device.StoreIntervals();
            device.StoreDataCountOnEvaluation();

            if (!await OrderRegistrationStartAndSetCommResults())
            {
                IsRegistrationProcessing = false;
                return;
            }

            // Chart data is cleared only after the start request was accepted, so a refused start
            // keeps the previous run's charts.
            InitializeFeaturesChart();
            // The bool result of the loop is not examined; processing is cleared once the loop
            // ends, however it ended.
            await MainOperation(_cancellationTokenSrc.Token);
            IsRegistrationProcessing = false;
        }

        /// <summary>
        /// The step number is chosen the way the start request chose it. Every channel still a
        /// target gives 0; otherwise it is the 1-based number of the last channel still a target,
        /// so only the second channel evaluating gives 2. With no target left it stays 0.
        /// </summary>
        private async void OnStopRegistrationCommand()
        {
            _cancellationTokenSrc?.Cancel();

            var isOnEvaluatingChannelParameterAll = true;
            int stepNumber = 0;
            foreach (var channelParameter in device.ChannelParameters)
            {
                isOnEvaluatingChannelParameterAll = isOnEvaluatingChannelParameterAll && channelParameter.IsRegistrationTargetOnEvaluating;
            }

            if (isOnEvaluatingChannelParameterAll)
            {
                stepNumber = 0;
            }
            else
            {
                for (int chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
                {
                    if (device.ChannelParameters[chIndex].IsRegistrationTargetOnEvaluating)
                    {
                        stepNumber = chIndex + 1;
                    }
                }
            }
            // The step number must be worked out before this call, because it clears the working
            // target flags it reads. This call must also come before IsStopRegistration is set,
            // since SetRegistrationResults ignores every call after a stop; Canceled is written
            // only for selected channels.
            SetRegistrationResults(-1, K7tmRegistrationStatus.Canceled);
            IsStopRegistration = true;
            // Sent directly with the view model's cancel id rather than through
            // CommunicationViewModel. A communication error is shown as a popup but does not
            // change the Canceled statuses.
            var results = await communicationService.StopRegistrationReferenceResistance(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, communicationCancelId, stepNumber);
            if (results.IsAnyErrorOccured)
            {
                modalPopupService.ShowModalPopup(this, new CommunicationErrorViewModel(results));
            }
            if (IsRegistrationProcessing)
            {
                IsRegistrationProcessing = false;
            }
        }

        // return 0:ErrorOccurred 1:Continue 2:Abort
        private async Task<ushort> PreOperation()
        {
            // Checks in order that the unit status is readable and running, and that the initial
            // parameters are readable and match the model. It then checks that the adjustment
            // parameters are readable and that no target channel is already evaluating.
            // HasRegistarionTarget is re-checked after each read because the stop command, running
            // between awaits, clears the working targets.
            var results = await ReadUnitStatus();
            if (results.IsAnyErrorOccured)
            {
                SetTimeOutResults(results, -1);
                return 0;
            }

            if (!device.HasRegistarionTarget)
            {
                return 0;
            }
            // Option[0] is the single status word read from address 0x0000.
            if (NotifyCancelationForIsNotRunning(results.Option[0]))
            {
                return 0;
            }

            results = await ReadInitialSettingParamerter();
            if (results.IsAnyErrorOccured)
            {
                SetTimeOutResults(results, -1);
                return 0;
            }
            if (!device.HasRegistarionTarget)
            {
                return 0;
            }
            if (NotifyCancelationForParameterMisMatch())
            {
                return 0;
            }

            results = await ReadAdjustmentParamerter();
            if (results.IsAnyErrorOccured)
            {
                SetTimeOutResults(results, -1);
                return 0;
            }
            if (!device.HasRegistarionTarget)
            {
                return 0;
            }

            for (int chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
            {
                if (device.ChannelParameters[chIndex].IsRegistrationTargetOnEvaluating)
                {
                    // Each target channel is checked in turn; the first read failure or
                    // already-evaluating channel ends the checks for all channels.
                    var results2 = await ReadChannelStatus(chIndex);
                    if (results2.IsAnyErrorOccured)
                    {
                        SetTimeOutResults(results2, chIndex);
                        return 0;
                    }
                    if (NotifyCancelationForIsEvaluating(chIndex))
                    {
                        return 2;
                    }
                }
            }
            // Reached only when every target channel passed its status check.
            return 1;
        }

        /// <summary>
        /// Runs on the thread pool and makes a pass over the channels, then waits 1000 ms, until
        /// IsStopRegistration is set or no target remains. Each target channel follows its own
        /// WaitStartTimes and WaitEndTimes, and only passes at or after WaitEndTimes call OnPhase0
        /// or OnPhase1. It returns false when a stop is seen inside a pass or any step failed
        /// during the run, otherwise true.
        /// </summary>
        private Task<bool> MainOperation(CancellationToken? ct)
        {
            return Task.Run(async () =>
            {
                bool hasError = false;
                while (!IsStopRegistration && device.HasRegistarionTarget)
                {
                    for (var chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
                    {
                        if (IsStopRegistration)
                        {
                            return false;
                        }

                        var now = DateTime.Now;
                        var channel = device.ChannelParameters[chIndex];
                        if (channel.IsRegistrationTargetOnEvaluating)
                        {
                            if (channel.EvaluationPhases == 0)
                            {
                                // IsInitialEvaluatingConfirmationFinished makes this a one-time
                                // check per channel. With a wait started at time t, it runs on the
                                // first pass at or after t plus 2 seconds.
                                if (!channel.IsInitialEvaluatingConfirmationFinished && now >= channel.WaitStartTimes.Add(new TimeSpan(0, 0, 2)))
                                {
                                    if (!await InitialEvaluatingConfirmation(chIndex))
                                    {
                                        hasError = true;
                                        // On failure the channel is skipped for the rest of this
                                        // pass; the failing call has already set its status.
                                        continue;
                                    }
                                }

                                if (IsStopRegistration)
                                {
                                    return false;
                                }

                                if (now >= channel.WaitEndTimes)
                                {
                                    if (!await OnPhase0(chIndex))
                                    {
                                        hasError = true;
                                    }
                                }
                            }
                            else if (channel.EvaluationPhases >= 1)
                            {
                                if (now >= channel.WaitEndTimes)
                                {
                                    if (!await OnPhase1(chIndex))
                                    {
                                        hasError = true;
                                    }
                                }
                            }
                        }
                    }
                    await Task.Delay(1000);
                }
                if (hasError)
                {
                    return false;
                }
                return true;
            });
        }


        /// <summary>
        /// Runs once the post-start wait has expired and decides what the device is doing with the
        /// channel. A provisional registration moves to phase 1. An evaluation with at least two
        /// rounds jumps to that round, and one with fewer rounds is checked again in 5 seconds.
        /// Anything else aborts the channel.
        /// </summary>
        private async Task<bool> OnPhase0(int chIndex)
        {
            var channel = device.ChannelParameters[chIndex];
            // 現在のサイクルモニタ状態(bit4, bit5, bit7)を読み込んでNGなら失敗で終了処理
            var channelStatusResult = await ReadChannelStatus(chIndex);
            if (channelStatusResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(channelStatusResult, chIndex);
                return false;
            }
            DateTime captureDateTime;
            // Both branches that start collecting data set WaitingEvaluation without clearing the
            // target, since isSetTarget is false. They take the capture time before the read and
            // schedule the next poll MonitorInterval seconds after the read finished.
            if (channel.HasProvisionalRegistration)
            {
                channel.EvaluationPhases = 1;
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.WaitingEvaluation, false);
                captureDateTime = DateTime.Now;
                var readMeasuredDataResult = await ReadMonitorDataOnRegistration(chIndex);
                if (readMeasuredDataResult.IsAnyErrorOccured)
                {
                    SetTimeOutResults(readMeasuredDataResult, chIndex);
                    return false;
                }
                channel.WaitStartTimes = DateTime.Now;
                channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, channel.MonitorInterval));
                SetMonitorDataOnRegistrationToChart(chIndex, readMeasuredDataResult.Option, captureDateTime);
            }
            else if (channel.IsInEvaluating)
            {
                // 評価回数をキャッシュに格納し、チャートに結果を保持しておきます。
                var evaluationTimesResult = await ReadEvaluationTimes(chIndex);
                if (evaluationTimesResult.IsAnyErrorOccured)
                {
                    SetTimeOutResults(evaluationTimesResult, chIndex);
                    return false;
                }
                channel.EvaluationTimes = evaluationTimesResult.Option[0];
                // Example: a count of 3 sets EvaluationPhases to 3, so the next due pass goes to
                // OnPhase1. A count of 0 or 1 keeps the channel in phase 0.
                if (channel.EvaluationTimes >= 2)
                {
                    channel.EvaluationPhases = channel.EvaluationTimes;
                    SetRegistrationResults(chIndex, K7tmRegistrationStatus.WaitingEvaluation, false);
                    captureDateTime = DateTime.Now;
                    var readMeasuredDataResult = await ReadMonitorDataOnRegistration(chIndex);
                    if (readMeasuredDataResult.IsAnyErrorOccured)
                    {
                        SetTimeOutResults(readMeasuredDataResult, chIndex);
                        return false;
                    }
                    channel.WaitStartTimes = DateTime.Now;
                    channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, channel.MonitorInterval));
                    SetMonitorDataOnRegistrationToChart(chIndex, readMeasuredDataResult.Option, captureDateTime);
                }
                else
                {
                    // 評価だが、評価回数0回だったのでやり直す
                    channel.WaitStartTimes = DateTime.Now;
                    // The phase stays 0, so the channel is looked at again 5 seconds from now.
                    channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, 5));
                }
            }
            else
            {
                // 何かしらの原因で評価が終わっていたのでNGで終了処理
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.RegistrationAborted);
                // RegistrationAborted with the default isSetTarget clears the channel's working
                // target, so the loop stops polling it.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each due poll in phase 1 records the evaluation count, appends one monitor data sample
        /// to the chart, and refreshes the unit and channel status. Then it either waits another
        /// MonitorInterval or ends the channel as Succeeded, aborted or Failed.
        /// </summary>
        private async Task<bool> OnPhase1(int chIndex)
        {
            var channel = device.ChannelParameters[chIndex];
            // 評価回数をキャッシュに格納し、チャートに結果を保持しておきます。
            var evaluationTimesResult = await ReadEvaluationTimes(chIndex);
            if (evaluationTimesResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(evaluationTimesResult, chIndex);
                return false;
            }

            channel.EvaluationTimes = evaluationTimesResult.Option[0];
            // EvaluationPhases only grows: reading back 2 while the phase is 3 leaves it at 3.
            if (channel.EvaluationTimes > channel.EvaluationPhases)
            {
                channel.EvaluationPhases = channel.EvaluationTimes;
            }
            var readMeasuredDataResult = await ReadMonitorDataOnRegistration(chIndex);
            // Here the capture time is taken after the read completes, while OnPhase0 takes it
            // before.
            var captureTime = DateTime.Now;
            if (readMeasuredDataResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(readMeasuredDataResult, chIndex);
                return false; ;
            }
            SetMonitorDataOnRegistrationToChart(chIndex, readMeasuredDataResult.Option, captureTime);

            // 現在のサイクルモニタ状態(bit0, bit1, bit9)を読み込んでNGなら終了処理
            var unitStResult = await ReadUnitStatus();
            if (unitStResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(unitStResult, chIndex);
                return false;
            }
            // Stored so that IsRegistrationCanceled below can check whether the unit is still
            // operating.
            device.DeviceStatus = new K7tmDeviceStatus(unitStResult.Option[0]);

            // 現在のサイクルモニタ状態(bit4, bit5, bit7)を読み込んでNGなら失敗で終了処理
            var channelStatusResult = await ReadChannelStatus(chIndex);
            if (channelStatusResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(channelStatusResult, chIndex);
                return false;
            }
            // Aborts when the unit stopped operating, the channel reports a measurement error, or
            // it reports a heater burnout alarm.
            if (IsRegistrationCanceled(chIndex))
            {
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.RegistrationAborted);
                return false;
            }

            // Still evaluating means another round. Otherwise evaluation has finished and
            // HasRegistrationSuccess picks Succeeded or Failed; both clear the channel's working
            // target, so polling of it stops.
            if (channel.IsInEvaluating)
            {
                // 再度待機
                channel.WaitStartTimes = DateTime.Now;
                channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, channel.MonitorInterval));
            }
            else if (channel.HasRegistrationSuccess)
            {
                // 評価が終わり、登録成功で終了処理
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.Succeeded);
            }
            else
            {
                // 評価が終わっているが登録に失敗しているのでNGで終了処理
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.Failed);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When every channel is a target, one request with step 0 covers all of them. Otherwise
        /// one request is sent per target channel with its 1-based number, so a first-channel-only
        /// run sends step 1. Each started channel becomes UnderEvaluation and waits WaitInterval
        /// seconds before phase 0.
        /// </summary>
        private async Task<bool> OrderRegistrationStartAndSetCommResults()
        {
            // A stop pressed while PreOperation was running ends the start here, before anything
            // is sent.
            if (IsStopRegistration)
            {
                return false;
            }

            var isOnEvaluatingChannelParameterAll = true;
            bool isSuceess = true;
            foreach (var channelParameter in device.ChannelParameters)
            {
                isOnEvaluatingChannelParameterAll = isOnEvaluatingChannelParameterAll && channelParameter.IsRegistrationTargetOnEvaluating;
            }
            if (isOnEvaluatingChannelParameterAll)
            {
                // 登録開始要求
                // 仮登録対象(登録データの修正)を0に設定して呼ぶ
                var regiStResult = await communicationService.StartRegistrationReferenceResistance(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, communicationCancelId, 0);
                if (regiStResult.IsAnyErrorOccured)
                {
                    // With the single shared request, a failure is reported for both channels
                    // through index -1.
                    SetTimeOutResults(regiStResult, -1);
                    return false;
                }
                for (int chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
                {
                    var channel = device.ChannelParameters[chIndex];
                    if (channel.IsRegistrationTargetOnEvaluating)
                    {
                        SetRegistrationResults(chIndex, K7tmRegistrationStatus.UnderEvaluation, false);
                        channel.WaitStartTimes = DateTime.Now;
                        channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, channel.WaitInterval));
                    }
                }
            }
            else
            {
                for (int chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
                {
                    var channel = device.ChannelParameters[chIndex];
                    if (channel.IsRegistrationTargetOnEvaluating)
                    {
                        // 登録開始要求
                        var regiStResult = await communicationService.StartRegistrationReferenceResistance(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, communicationCancelId, chIndex + 1);
                        if (regiStResult.IsAnyErrorOccured)
                        {
                            isSuceess = false;
                            SetTimeOutResults(regiStResult, chIndex);
                            // The failed channel gets CommunicationFailure and the loop goes on to
                            // the next channel.
                            continue;
                        }
                        SetRegistrationResults(chIndex, K7tmRegistrationStatus.UnderEvaluation, false);
                        channel.WaitStartTimes = DateTime.Now;
                        channel.WaitEndTimes = channel.WaitStartTimes.Add(new TimeSpan(0, 0, channel.WaitInterval));
                    }
                }
            }
            // True when every request succeeded, or when the device still reports a registration
            // target, so one started channel is enough to go on.
            return isSuceess || device.HasRegistarionTarget;
        }


        /// <summary>
        /// One-time check, made about two seconds after the start request, that the device really
        /// entered evaluation. If not, the channel is aborted.
        /// </summary>
        private async Task<bool> InitialEvaluatingConfirmation(int chIndex)
        {
            var channel = device.ChannelParameters[chIndex];
            var channelStatusResult = await ReadChannelStatus(chIndex);
            if (channelStatusResult.IsAnyErrorOccured)
            {
                SetTimeOutResults(channelStatusResult, chIndex);
                return false;
            }

            if (!channel.IsInEvaluating)
            {
                SetRegistrationResults(chIndex, K7tmRegistrationStatus.RegistrationAborted);
                return false;
            }
            channel.IsInitialEvaluatingConfirmationFinished = true;
            return true;
        }


        /// <summary>
        /// Every channel status read uses the device's address, its slave address and the shared
        /// cancel id. The phase methods examine channel flags such as IsInEvaluating right after
        /// this call.
        /// </summary>
        private async Task<CommunicationResults> ReadChannelStatus(int chIndex)
        {
            return await communicationService.ReadChannelStatuses(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, device, communicationCancelId, chIndex);
        }

        /// <summary>
        /// Reads one register per evaluation feature at 0x1000 plus the feature Id plus
        /// NextCHAddress times the channel index; Id 5 on the second channel reads 0x1005 plus
        /// NextCHAddress. The first failed read returns its error with a null list. Otherwise the
        /// values come back in feature order.
        /// </summary>
        private async Task<CommunicationResults<List<short>>> ReadMonitorDataOnRegistration(int chIndex)
        {
            var currentValues = new List<short>();
            foreach (var features in device.ChannelParameters[chIndex].AllEvaluationFeaturesInfo)
            {
                ushort numOfElement = 1;

                var startAddress = 0x1000 + features.Id + K7tmCommunicationService.NextCHAddress * chIndex;
                var readResult = await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, (ushort)startAddress, numOfElement, communicationCancelId);
                if (readResult.IsAnyErrorOccured)
                {
                    return new CommunicationResults<List<short>>(readResult, null);
                }
                // The ushort reply is cast to short, so values above 0x7FFF become negative; an
                // empty reply yields 0 through FirstOrDefault.
                currentValues.Add((short)readResult.Option.FirstOrDefault());
            }
            return new CommunicationResults<List<short>>(true, false, false, false, currentValues);
        }

        /// <summary>
        /// Appends one sample: the capture time goes into the channel's timestamp list, and each
        /// value is stored with that timestamp's index. Values are matched to AllEvaluationFeatures
        /// by position, so it must be in the same order as AllEvaluationFeaturesInfo used for the
        /// read. A null list leaves everything unchanged.
        /// </summary>
        public void SetMonitorDataOnRegistrationToChart(int chIndex, List<short>? currentValues, DateTime captureDateTime)
        {
            if (currentValues == null)
            {
                return;
            }
            var timeStampsCache = device.ChannelParameters[chIndex].EvaluationFeaturesTimeStamps;
            timeStampsCache?.Add(captureDateTime);

            // With three timestamps after the Add, this sample's index is 2; a missing timestamp
            // list gives 0.
            var indexCurrentTimeStamp = (timeStampsCache == null) ? 0 : (timeStampsCache.Count - 1);

            for (var valueIndex = 0; valueIndex < currentValues.Count; valueIndex++)
            {
                var features = device.ChannelParameters[chIndex].AllEvaluationFeatures.ElementAtOrDefault(valueIndex);
                if (features != null)
                {
                    // Symbol channel indexes are 1-based here, so channel index 0 accepts only
                    // features of channel 1.
                    if (features.Features.Symbol.ChannelIndex == chIndex + 1)
                    {
                        if (features.Values != null && features.TimeStampIndexes != null)
                        {
                            features.TimeStampIndexes.Add(indexCurrentTimeStamp);
                            features.Values.Add(currentValues[valueIndex].ToDecimalValue(features.DecimalPlace));
                        }
                    }
                }
            }

            // Chart rebuilding sets bound properties, so it is sent to the dispatcher thread; this
            // method is called from the Task.Run loop.
            MainThreadDispatcher?.Invoke(() =>
            {
                OnChangeChartEvent(chIndex);
            });
        }

        /// <summary>
        /// Reads the channel's single register at 0x1033 plus the channel offset; the phase methods
        /// take Option[0].
        /// </summary>
        private async Task<CommunicationResults<ushort[]>> ReadEvaluationTimes(int chIndex)
        {
            ushort numOfElement = 1;
            var startAddress = 0x1033 + K7tmCommunicationService.NextCHAddress * chIndex; // 評価回数
            return await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, (ushort)startAddress, numOfElement, communicationCancelId);
        }

        /// <summary>
        /// One unit status word at address 0x0000, shared by both channels.
        /// </summary>
        private async Task<CommunicationResults<ushort[]>> ReadUnitStatus()
        {
            ushort numOfElement = 1;
            ushort startAddress = 0x0000;
            return await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, startAddress, numOfElement, communicationCancelId);
        }

        /// <summary>
        /// Reads the register at 0x0100 once. Then, for each target channel, it reads 4 registers
        /// from 0x1200 and 3 from 0x1122, each offset by NextCHAddress times the channel index, and
        /// keys every value by its address. The map is cleared first and replaced only when all
        /// reads succeed, so after a failure it stays empty.
        /// </summary>
        private async Task<CommunicationResults<ushort[]>> ReadInitialSettingParamerter()
        {
            initialParamertersSettings.Clear();
            var initialParameters = new Dictionary<ushort, ushort>();

            // 最大チャネル数=パラメータ初期ブロック-初期設定ブロック最大チャネル数
            ushort numOfElement = 1;
            var startAddress = (ushort)0x0100;
            var results = await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, startAddress, numOfElement, communicationCancelId);
            if (results.IsAnyErrorOccured)
            {
                return results;
            }
            initialParameters[startAddress] = results.Option[0];
            for (var chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
            {
                if (device.ChannelParameters[chIndex].IsRegistrationTargetOnEvaluating)
                {
                    // 初期設定ブロック-チャネルiブロック
                    numOfElement = 4;
                    startAddress = (ushort)(0x1200 + chIndex * K7tmCommunicationService.NextCHAddress);
                    results = await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, startAddress, numOfElement, communicationCancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                    for (ushort idx = 0; idx < numOfElement; idx++)
                    {
                        // For the first channel this stores 0x1200 through 0x1203. The 0x1203
                        // entry is what NotifyCancelationForParameterMisMatch compares with
                        // StabilizationDiscriminationMethod.
                        initialParameters[(ushort)(startAddress + idx)] = results.Option[idx];
                    }

                    // 固定設定ブロック-チャネルiブロック
                    numOfElement = 3;
                    startAddress = (ushort)(0x1122 + chIndex * K7tmCommunicationService.NextCHAddress);
                    results = await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, startAddress, numOfElement, communicationCancelId);
                    if (results.IsAnyErrorOccured)
                    {
                        return results;
                    }
                    for (ushort idx = 0; idx < numOfElement; idx++)
                    {
                        initialParameters[(ushort)(startAddress + idx)] = results.Option[idx];
                    }
                }
            }
            initialParamertersSettings = initialParameters;
            // Returns the last read's results, which with no target channel is the 0x0100 read.
            return results;
        }

        /// <summary>
        /// Reads six registers from 0x111C plus the channel offset for each target channel. A
        /// failed read or a reply of another length returns at once and leaves the map empty. With
        /// no target channel, the preset success result with an empty array is returned.
        /// </summary>
        private async Task<CommunicationResults<ushort[]>> ReadAdjustmentParamerter()
        {
            adjustmentParamertersSettings.Clear();
            var adjustmentParamerters = new Dictionary<ushort, ushort>();

            CommunicationResults<ushort[]> results = new(true, false, false, false, []);
            for (int chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
            {
                if (device.ChannelParameters[chIndex].IsRegistrationTargetOnEvaluating)
                {
                    ushort numOfElement = 6;
                    var startAddress = (ushort)(0x111C + chIndex * K7tmCommunicationService.NextCHAddress);
                    results = await communicationService.ReadValuesAsync(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress, startAddress, numOfElement, communicationCancelId);
                    if (results.IsAnyErrorOccured || results.Option.Length != numOfElement)
                    {
                        return results;
                    }
                    for (ushort idx = 0; idx < numOfElement; idx++)
                    {
                        adjustmentParamerters[(ushort)(startAddress + idx)] = results.Option[idx];
                    }
                }
            }
            adjustmentParamertersSettings = adjustmentParamerters;
            return results;
        }

        /// <summary>
        /// When the status word says the unit is not operating, it shows the popup and cancels
        /// every target channel, returning true so PreOperation stops. Once a stop was requested,
        /// it does nothing.
        /// </summary>
        private bool NotifyCancelationForIsNotRunning(ushort status)
        {
            if (IsStopRegistration)
            {
                return false;
            }

            var deviceStatus = new K7tmDeviceStatus(status);
            if (!deviceStatus.IsOnOperation)
            {

                notifySettingsViewModel.Msg = Resources.MsgForIsNotRunning; ;
                modalPopupService.ShowModalPopup(this, notifySettingsViewModel);

                for (var chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
                {
                    if (device.ChannelParameters[chIndex].IsRegistrationTargetOnEvaluating)
                    {
                        SetRegistrationResults(chIndex, K7tmRegistrationStatus.Canceled);
                    }
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// True, which makes PreOperation return 2, when a channel about to be started is already
        /// evaluating on the device.
        /// </summary>
        private bool NotifyCancelationForIsEvaluating(int chIndex)
        {
            if (IsStopRegistration)
            {
                return false;
            }
            if (device.ChannelParameters[chIndex].IsInEvaluating)
            {
                notifySettingsViewModel.Msg = Resources.MsgForIsEvaluating;
                modalPopupService.ShowModalPopup(this, notifySettingsViewModel);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the value read at 0x0100 with the model's MaxNumOfChannels. It also compares
        /// each target channel's value at 0x1203 plus its offset with
        /// StabilizationDiscriminationMethod; a missing map entry counts as 10. After the first
        /// channel mismatch, later channels are not compared. Any mismatch shows one popup and
        /// returns true.
        /// </summary>
        private bool NotifyCancelationForParameterMisMatch()
        {
            if (IsStopRegistration)
            {
                return false;
            }

            ushort offsetAddress = 0x0100;
            var maxNumOfChannels = initialParamertersSettings.ContainsKey(offsetAddress) ? initialParamertersSettings[offsetAddress] : 10;
            var notifyForMaxNumOfChannelsMismatch = ((ushort)device.MaxNumOfChannels != maxNumOfChannels);

            var notifyForStabilizationDiscriminationMethodMismatch = false;
            for (var chIndex = 0; chIndex < device.ChannelParameters.Count; chIndex++)
            {
                var channelParameter = device.ChannelParameters[chIndex];
                if (channelParameter.IsRegistrationTargetOnEvaluating)
                {
                    offsetAddress = (ushort)(0x1203 + chIndex * K7tmCommunicationService.NextCHAddress);
                    if (!notifyForStabilizationDiscriminationMethodMismatch)
                    {
                        var stabilizationDiscriminationMethod = initialParamertersSettings.ContainsKey(offsetAddress) ? initialParamertersSettings[offsetAddress] : 10;
                        notifyForStabilizationDiscriminationMethodMismatch = ((ushort)channelParameter.StabilizationDiscriminationMethod != stabilizationDiscriminationMethod);
                    }
                }
            }

            var result = notifyForMaxNumOfChannelsMismatch || notifyForStabilizationDiscriminationMethodMismatch;
            if (notifyForMaxNumOfChannelsMismatch || notifyForStabilizationDiscriminationMethodMismatch)
            {
                notifySettingsViewModel.Msg = Resources.MsgForParameterMisMatch;
                modalPopupService.ShowModalPopup(this, notifySettingsViewModel);
            }
            return result;
        }

        /// <summary>
        /// Only a timeout shows the communication error popup and returns true. Other errors return
        /// false, so SetTimeOutResults treats them as a failure of the given channel only.
        /// </summary>
        private bool NotifyCancelationForTimeout(CommunicationResults results)
        {
            if (IsStopRegistration)
            {
                return false;
            }

            if (results.IsTimeout)
            {
                var VM = new CommunicationErrorViewModel(results);
                modalPopupService.ShowModalPopup(this, VM);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A null DeviceStatus, MeasureStatus or AlarmStatus counts as not canceled.
        /// </summary>
        public bool IsRegistrationCanceled(int chIndex)
        {

            var channelParameter = device.ChannelParameters[chIndex];

            if (device.DeviceStatus?.IsOnOperation == false)
            {
                return true;
            }

            var measureStatus = channelParameter.MeasureStatus;
            var alarmStatus = channelParameter.AlarmStatus;

            if (measureStatus?.HasError == true)
            {
                return true;
            }

            if (alarmStatus?.HeaterBurnoutAlarm == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// chIndex -1 applies to both channels. The status is written only for channels the user
        /// selected, while isSetTarget, true by default, clears the working target flag either way.
        /// After a stop every call is ignored.
        /// </summary>
        public void SetRegistrationResults(int chIndex, K7tmRegistrationStatus status, bool isSetTarget = true)
        {
            if (IsStopRegistration)
            {
                return;
            }

            if (chIndex == 0 || chIndex == -1)
            {
                if (RegisterResistanceCH1)
                {
                    device.ChannelParameters[0].RegistrationStatus = status;
                }
                if (isSetTarget)
                {
                    device.ChannelParameters[0].IsRegistrationTargetOnEvaluating = false;
                }
            }

            if (chIndex == 1 || chIndex == -1)
            {
                if (RegisterResistanceCH2)
                {
                    device.ChannelParameters[1].RegistrationStatus = status;
                }
                if (isSetTarget)
                {
                    device.ChannelParameters[1].IsRegistrationTargetOnEvaluating = false;
                }
            }
            // A new list instance is assigned each time, so ChannelParameters is set to a
            // different reference even when it holds the same channel objects.
            ChannelParameters = new List<K7tmChannelParameter>(GetChannelParameters());
        }


        /// <summary>
        /// -1 resets the chart items of both channels.
        /// </summary>
        private void SetFeatureDefault(int chIndex)
        {
            if (chIndex == 0 || chIndex == -1)
            {
                Features1 = new FeaturesResistanceChartItem();
                OtherFeatures1 = new FeaturesResistanceChartItem();
            }
            if (chIndex == 1 || chIndex == -1)
            {
                Features2 = new FeaturesResistanceChartItem();
                OtherFeatures2 = new FeaturesResistanceChartItem();
            }


        }


        /// <summary>
        /// Builds the displayed channel list and both charts from data already stored on the
        /// device, for each index below MaxNumOfChannels. It then preselects the "VOLV" feature for
        /// any secondary chart without a selection, and that setter redraws the chart.
        /// </summary>
        public void OnLoaded()
        {
            ChannelParameters = GetChannelParameters();
            for (int i = 0; i < (int)device.MaxNumOfChannels; i++)
            {
                SetOtherFeatureChart(i);
                SetMainFeatureChart(i);
            }
            if (SelectedOtherFeatureItem1 == null)
            {
                SelectedOtherFeatureItem1 = device.ChannelParameters[0].EvaluationTargetFeatures.FirstOrDefault(x => x.Features.Symbol.Body == "VOLV");
            }
            if (SelectedOtherFeatureItem2 == null)
            {
                SelectedOtherFeatureItem2 = device.ChannelParameters[1].EvaluationTargetFeatures.FirstOrDefault(x => x.Features.Symbol.Body == "VOLV");
            }
        }

        /// <summary>
        /// For each selected channel, the registration service clears the stored evaluation
        /// features and data file before the charts are rebuilt, so a new run starts from empty
        /// charts.
        /// </summary>
        private void InitializeFeaturesChart()
        {
            if (RegisterResistanceCH1)
            {
                referenceRegistanceRegistrationService.ClearEvaluationFeaturesAndDataFile(device, 0);
                SetOtherFeatureChart(0);
                SetMainFeatureChart(0);
            }
            if (RegisterResistanceCH2)
            {
                referenceRegistanceRegistrationService.ClearEvaluationFeaturesAndDataFile(device, 1);
                SetOtherFeatureChart(1);
                SetMainFeatureChart(1);
            }
        }


        /// <summary>
        /// Leaves the chart untouched when the channel has no timestamps. Index 1 uses the second
        /// channel's selection and chart item, and any other index uses the first's. When no target
        /// feature matches the selected symbol, the item is filled with nulls.
        /// </summary>
        private void SetOtherFeatureChart(int chIndex)
        {
            if (device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps == null ||
                device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps?.Count == 0)
            {
                return;
            }
            var timeStamps = device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps;
            var otherFeatureItem = SelectedOtherFeatureItem1;
            var otherFeatureItemChart = OtherFeatures1;
            if (chIndex == 1)
            {
                otherFeatureItem = SelectedOtherFeatureItem2;
                otherFeatureItemChart = OtherFeatures2;
            }
            var otherFeature = device.ChannelParameters[chIndex].EvaluationTargetFeatures.FirstOrDefault(x => x.Features.Symbol == otherFeatureItem?.Features.Symbol);
            SetEachFeaturesChartData(otherFeatureItemChart, otherFeature, timeStamps);
        }

        private void SetMainFeatureChart(int chIndex)
        {
            if (device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps == null ||
                device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps?.Count == 0)
            {
                return;
            }
            var timeStamps = device.ChannelParameters.ElementAtOrDefault(chIndex)?.EvaluationFeaturesTimeStamps;
            var mainFeatureItemChart = Features1;
            if (chIndex == 1)
            {
                mainFeatureItemChart = Features2;
            }
            // The main chart always shows the channel's feature whose symbol body is "RRVCR".
            var mainfeature = device.ChannelParameters[chIndex].EvaluationTargetFeatures.FirstOrDefault(x => x.Features.Symbol.Body == "RRVCR");
            SetEachFeaturesChartData(mainFeatureItemChart, mainfeature, timeStamps);
        }



        /// <summary>
        /// Resets the channel's chart items to new empty ones first, so a channel without
        /// timestamps ends with blank charts. It then refills them and refreshes every binding with
        /// a null property name.
        /// </summary>
        private void OnChangeChartEvent(int chIndex)
        {
            SetFeatureDefault(chIndex);
            SetOtherFeatureChart(chIndex);
            SetMainFeatureChart(chIndex);
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// Alarm lines are set only when the device has trigger alarm info for the feature: the
        /// warning level becomes the lower line and the critical level the higher one. Otherwise
        /// the item keeps its levels, which are null on a freshly reset item.
        /// </summary>
        private void SetEachFeaturesChartData(FeaturesResistanceChartItem chartFeature, LoggingParameter? features, List<DateTime>? timeStamps)
        {
            var alarmInfo = device.GetTriggerAlarmInfo(features?.Features);
            if (alarmInfo != null)
            {
                chartFeature.LowerAlarmLevel = alarmInfo?.AlarmThresholds?.WarningLevel;
                chartFeature.HigherAlarmLevel = alarmInfo?.AlarmThresholds?.CriticalLevel;
            }

            chartFeature.Name = features?.Features.Name;
            chartFeature.Features = features?.Features;
            chartFeature.TimeStampIndexes = features?.TimeStampIndexes;
            chartFeature.Values = features?.Values;
            chartFeature.TimeStamps = timeStamps;
        }

        /// <summary>
        /// A timeout stops the whole registration. Both channels get CommunicationFailure before
        /// IsStopRegistration is set, because SetRegistrationResults ignores calls after a stop.
        /// Other errors fail only the given channel, or both for -1.
        /// </summary>
        private void SetTimeOutResults(CommunicationResults results, int chIndex)
        {
            if (NotifyCancelationForTimeout(results))
            {
                SetRegistrationResults(-1, K7tmRegistrationStatus.CommunicationFailure);
                IsStopRegistration = true;
                return;
            }

            SetRegistrationResults(chIndex, K7tmRegistrationStatus.CommunicationFailure);
        }

        public void PostExecuteOnGoHome() { }

        public void PostExecuteOnBack() { }

        /// <summary>
        /// Nothing needs preparing before moving on; it always completes with true.
        /// </summary>
        public Task<bool> PreExecuteOnProgress()
        {
            return Task.Run(() =>
            {
                return true;
            });
        }
        public void PostExecuteOnProgress() { }


        /// <summary>
        /// A single-channel device exposes only its first channel parameter; otherwise the device's
        /// own list is returned.
        /// </summary>
        private List<K7tmChannelParameter> GetChannelParameters()
        {
            if (!device.IsTwoCH)
            { return device.ChannelParameters.Take(1).ToList(); }
            return device.ChannelParameters;
        }

        /// <summary>
        /// Bindable data for one chart: the feature and its name, and each sample's value with the
        /// index of its timestamp in TimeStamps. It also holds optional lower and higher alarm
        /// lines.
        /// </summary>
        public class FeaturesResistanceChartItem : PropertyChangeNotifier
        {
            private string? name;

            public string? Name
            {
                get => name;
                set
                {
                    SetProperty(ref name, value, nameof(Name));
                }
            }
            private Features? features;

            public Features? Features
            {
                get => features;
                set
                {
                    SetProperty(ref features, value, nameof(Features));
                }
            }

            private IEnumerable<int>? timeStampIndexes;

            public IEnumerable<int>? TimeStampIndexes
            {
                get => timeStampIndexes;
                set
                {
                    SetProperty(ref timeStampIndexes, value, nameof(TimeStampIndexes));
                }
            }

            private IEnumerable<double>? values;

            public IEnumerable<double>? Values
            {
                get => values;
                set
                {
                    SetProperty(ref values, value, nameof(Values));
                }
            }

            private double? lowerAlarmLevel;

            public double? LowerAlarmLevel
            {
                get => lowerAlarmLevel;
                set
                {
                    SetProperty(ref lowerAlarmLevel, value, nameof(LowerAlarmLevel));
                }
            }

            private double? higherAlarmLevel;
            public double? HigherAlarmLevel
            {
                get => higherAlarmLevel;
                set
                {
                    SetProperty(ref higherAlarmLevel, value, nameof(HigherAlarmLevel));
                }
            }

            private IEnumerable<DateTime>? timeStamps;

            public IEnumerable<DateTime>? TimeStamps
            {
                get => timeStamps;
                set
                {
                    SetProperty(ref timeStamps, value, nameof(TimeStamps));
                }
            }
        }

    }
}
