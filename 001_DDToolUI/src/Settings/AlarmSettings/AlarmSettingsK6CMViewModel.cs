/*
 * Holds a K6CM device's warning and critical limits for a WPF settings screen and keeps track of
 * whether they still match the device. Each limit setter writes through to the shared K6cm object,
 * then clears the "matches device" and "completed" flags so forwarding is blocked until a read or
 * write succeeds. For the VB model, a separate chain of combo-box and text-box setters fills
 * suggested acceleration and velocity limits. Acceleration comes from shaft diameter times speed
 * (or speed derived from drive frequency and pole count), and velocity from a class table picked
 * by measurement target, capacity and installation. The set-value command then copies those
 * suggestions into the real limits. Reads and writes go through the communication service inside a
 * progress dialog, and succeed or fail as a whole.
 */
using DDTool.Application.AlarmSettings;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.Properties;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common;
using DDTool.UI.Common.Binding;
using DDTool.UI.Communication;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// View model bound by the K6CM alarm settings view; every limit and suggestion is stored on
    /// the K6cm instance, so this class holds almost no state of its own beyond the suggestion
    /// flags and visibility switches.
    /// </summary>
    internal class AlarmSettingsK6CMViewModel : AlarmSettingsBaseViewModel
    {
        private readonly IK6cmCommunicationService k6cmCommunicationService;
        /// <summary>
        /// Per-machine settings record taken from the project; only its AlarmSettingsType is
        /// changed here, set to Recommended after defaults are loaded or a read succeeds.
        /// </summary>
        private readonly AlarmSettingsInfo alarmSettingsInfo;
        private readonly K6cm k6cm;
        /// <summary>
        /// Wraps device calls in a communicating dialog; created last in the constructor, after the
        /// K6cm instance has been resolved.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Comes from GetCanWrite, which always returns true, so writing is never blocked by this
        /// view model.
        /// </summary>
        internal bool CanWrite => GetCanWrite();

        /// <summary>
        /// True while a valid acceleration suggestion exists (set by SetAccResult); together with
        /// ModeSetForVel it decides IsSetValue, so the set button is enabled when either suggestion
        /// is present.
        /// </summary>
        private bool ModeSetForAcc = false;
        private bool ModeSetForVel = false;

        /// <summary>
        /// Indicates whether the current alarm settings data can be forwarded
        /// </summary>
        /// <remarks>
        /// This can only happen if for apply the current data has 
        /// been written to the device or has been completed previously
        /// </remarks>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

        /// <summary>
        /// Exposes the same K6cm object as the base-class device, so the completed flag written
        /// through MonitoringDevice is the one CanForward reads.
        /// </summary>
        public override IMonitoringDevice MonitoringDevice => k6cm;
        /// <summary>
        /// Set once in the constructor from the device model; no logic in this class reads it,
        /// since all model checks use k6cm.Model directly.
        /// </summary>
        public K6cmModels CurrentModel { get; set; }

        public QuantityParameter CurrentFailureWarning => k6cm.CurrentFailureWarning;
        public double CurrentFailureWarningValue
        {
            get => k6cm.CurrentFailureWarning.ValueAsDecimal;
            set
            {
                // Any user edit invalidates the device match: both flags become false, so
                // CanForward turns false until the next successful read or write, and CanForward
                // is raised so bound buttons re-evaluate.
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.CurrentFailureWarning, value);

                RaisePropertyChanged(nameof(CurrentFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter CurrentFailureCritical => k6cm.CurrentFailureCritical;
        public double CurrentFailureCriticalValue
        {
            get => k6cm.CurrentFailureCritical.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.CurrentFailureCritical, value);

                RaisePropertyChanged(nameof(CurrentFailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter DegradationLevel1FailureWarning => k6cm.DegradationLevel1FailureWarning;
        /// <summary>
        /// Degradation, motor temperature and temperature-gap limits bind to the integer Value,
        /// while current, insulation, acceleration and velocity limits bind to ValueAsDecimal as a
        /// double.
        /// </summary>
        public int DegradationLevel1FailureWarningValue
        {
            get => k6cm.DegradationLevel1FailureWarning.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.DegradationLevel1FailureWarning, value);

                RaisePropertyChanged(nameof(DegradationLevel1FailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter DegradationLevel1FailureCritical => k6cm.DegradationLevel1FailureCritical;
        public int DegradationLevel1FailureCriticalValue
        {
            get => k6cm.DegradationLevel1FailureCritical.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.DegradationLevel1FailureCritical, value);

                RaisePropertyChanged(nameof(DegradationLevel1FailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter DegradationLevel2FailureWarning => k6cm.DegradationLevel2FailureWarning;
        public int DegradationLevel2FailureWarningValue
        {
            get => k6cm.DegradationLevel2FailureWarning.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.DegradationLevel2FailureWarning, value);

                RaisePropertyChanged(nameof(DegradationLevel2FailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter DegradationLevel2FailureCritical => k6cm.DegradationLevel2FailureCritical;
        public int DegradationLevel2FailureCriticalValue
        {
            get => k6cm.DegradationLevel2FailureCritical.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.DegradationLevel2FailureCritical, value);

                RaisePropertyChanged(nameof(DegradationLevel2FailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter InsulationResistanceFailureWarning => k6cm.InsulationResistanceFailureWarning;
        public double InsulationResistanceFailureWarningValue
        {
            get => k6cm.InsulationResistanceFailureWarning.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.InsulationResistanceFailureWarning, value);

                RaisePropertyChanged(nameof(InsulationResistanceFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }

        }

        public QuantityParameter InsulationResistanceFailureCritical => k6cm.InsulationResistanceFailureCritical;
        public double InsulationResistanceFailureCriticalValue
        {
            get => k6cm.InsulationResistanceFailureCritical.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.InsulationResistanceFailureCritical, value);

                RaisePropertyChanged(nameof(InsulationResistanceFailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }

        }

        public QuantityParameter AccelerationFailureWarning => k6cm.AccelerationFailureWarning;
        /// <summary>
        /// Target of SetValueCommand: pressing the set button assigns SetAccelerationFailureWarning
        /// here, so applying a suggestion also clears the device-match flags.
        /// </summary>
        public double AccelerationFailureWarningValue
        {
            get => k6cm.AccelerationFailureWarning.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.AccelerationFailureWarning, value);

                RaisePropertyChanged(nameof(AccelerationFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter AccelerationAlarmCritical => k6cm.AccelerationAlarmCritical;
        public double AccelerationAlarmCriticalValue
        {
            get => k6cm.AccelerationAlarmCritical.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.AccelerationAlarmCritical, value);

                RaisePropertyChanged(nameof(AccelerationAlarmCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter VelocityFailureWarning => k6cm.VelocityFailureWarning;
        /// <summary>
        /// Velocity warning and critical limits are the targets that SetValueCommand fills from the
        /// machine-class table suggestion.
        /// </summary>
        public double VelocityFailureWarningValue
        {
            get => k6cm.VelocityFailureWarning.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.VelocityFailureWarning, value);

                RaisePropertyChanged(nameof(VelocityFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter VelocityFailureCritical => k6cm.VelocityFailureCritical;
        public double VelocityFailureCriticalValue
        {
            get => k6cm.VelocityFailureCritical.ValueAsDecimal;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.VelocityFailureCritical, value);

                RaisePropertyChanged(nameof(VelocityFailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter MotorTemperatureFailureWarning => k6cm.MotorTemperatureFailureWarning;
        public int MotorTemperatureFailureWarningValue
        {
            get => k6cm.MotorTemperatureFailureWarning.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.MotorTemperatureFailureWarning, value);

                RaisePropertyChanged(nameof(MotorTemperatureFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public QuantityParameter MotorTemperatureFailureCritical => k6cm.MotorTemperatureFailureCritical;
        public int MotorTemperatureFailureCriticalValue
        {
            get => k6cm.MotorTemperatureFailureCritical.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.MotorTemperatureFailureCritical, value);

                RaisePropertyChanged(nameof(MotorTemperatureFailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public QuantityParameter TemperatureGapFailureWarning => k6cm.TemperatureGapFailureWarning;
        public int TemperatureGapFailureWarningValue
        {
            get => k6cm.TemperatureGapFailureWarning.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.TemperatureGapFailureWarning, value);

                RaisePropertyChanged(nameof(TemperatureGapFailureWarningValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        public QuantityParameter TemperatureGapFailureCritical => k6cm.TemperatureGapFailureCritical;
        public int TemperatureGapFailureCriticalValue
        {
            get => k6cm.TemperatureGapFailureCritical.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;

                SetValueChange(k6cm.TemperatureGapFailureCritical, value);

                RaisePropertyChanged(nameof(TemperatureGapFailureCriticalValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        private DelegateCommand onClickReferCommand = null;
        /// <summary>
        /// Created lazily on first read and always executable; OnRefer itself returns early unless
        /// the device is a VB.
        /// </summary>
        public DelegateCommand OnClickReferCommand => onClickReferCommand ??= new DelegateCommand(()=> {  OnRefer(); }, () => true);

        private DelegateCommand onClickSetValueCommand = null;
        public DelegateCommand OnClickSetValueCommand
        {
            get
            {
                // Each time a binding reads the command, the insulation and current warning values
                // are re-notified before the cached command is returned.
                onClickSetValueCommand ??= new DelegateCommand(()=> { SetValueCommand(); }, () => true);
                RaisePropertyChanged(nameof(InsulationResistanceFailureWarningValue));
                RaisePropertyChanged(nameof(CurrentFailureWarningValue));
                return onClickSetValueCommand;
            }
        }
       
        /// <summary>
        /// Suggested limits shown next to the inputs. They live on k6cm and are filled by
        /// SetAccResult and SetVelResult. They reach the actual alarm limits only through
        /// SetValueCommand, so changing them does not clear the device-match flags.
        /// </summary>
        public double SetAccelerationFailureWarning
        {
            get => k6cm.SetAccelerationFailureWarning;
            set
            {
                k6cm.SetAccelerationFailureWarning = value;
                RaisePropertyChanged(nameof(CanForward));
                RaisePropertyChanged(nameof(SetAccelerationFailureWarning));
            }
        }


        public double SetAccelerationFailureCritial
        {
            get => k6cm.SetAccelerationFailureCritial;
            set
            {
                k6cm.SetAccelerationFailureCritial = value;
                RaisePropertyChanged(nameof(CanForward));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
            }
        }

        public double SetVelocityFailureWarning
        {
            get => k6cm.SetVelocityFailureWarning;
            set
            {
                k6cm.SetVelocityFailureWarning = value;
                RaisePropertyChanged(nameof(CanForward));
                RaisePropertyChanged(nameof(SetVelocityFailureWarning));
            }
        }
        public double SetVelocityFailureCritial
        {
            get => k6cm.SetVelocityFailureCritial;
            set
            {
                k6cm.SetVelocityFailureCritial = value;
                RaisePropertyChanged(nameof(CanForward));
                RaisePropertyChanged(nameof(SetVelocityFailureCritial));
            }
        }


        private bool isMotorPoles;

        /// <summary>
        /// IsMotorPolesLabel, IsPoleComboBox and IsPolesLabel are always switched together by
        /// SwitchMotorPolesIsEnabled: true in frequency mode, false in rotation mode.
        /// </summary>
        public bool IsMotorPolesLabel
        {
            get => isMotorPoles;
            set
            {
                isMotorPoles = value;
                RaisePropertyChanged("IsMotorPolesLabel");
            }
        }
      
        private bool isPoleComboBox;

        public bool IsPoleComboBox
        {
            get => isPoleComboBox;
            set
            {
                isPoleComboBox = value;
                RaisePropertyChanged("IsPoleComboBox");
            }
        }

        private bool isPolesLabel;

        public bool IsPolesLabel
        {
            get => isPolesLabel;
            set
            {
                isPolesLabel = value;
                RaisePropertyChanged("IsPolesLabel");
            }
        }

        /// <summary>
        /// Plain property without its own notification; RotationAndDriveChanged assigns it, and the
        /// RotationAndDrive and SelectedRotationOrDrive setters raise its change.
        /// </summary>
        public string RotationOrDriveUnit { get; set; }

        private string BackupTextBoxShaft = string.Empty;
        private bool isMotorShaftDiameter;
        /// <summary>
        /// Shaft diameter as typed text. Every change clears settingsMatchToDevice and reruns the
        /// acceleration suggestion through ParamInputBoxChanged, which only calculates when the
        /// text parses as an integer.
        /// </summary>
        public string MotorShaftDiameter
        {
            get => k6cm.MotorShaftDiameter;
            set
            {
                k6cm.MotorShaftDiameter = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                isMotorShaftDiameter = true;
                ParamInputBoxChanged();
                RaisePropertyChanged(nameof(SetAccelerationFailureWarning));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
                RaisePropertyChanged(nameof(MotorShaftDiameter));
            }
        }
        
        private string BackupTextBoxRotation = string.Empty;
        /// <summary>
        /// Speed or drive frequency as typed text, depending on SelectedRotationOrDrive; like the
        /// shaft diameter it triggers a fresh acceleration suggestion on every change.
        /// </summary>
        public string RotationAndDrive
        {
            get => k6cm.RotationAndDrive;
            set
            {
                k6cm.RotationAndDrive = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
                isRotationAndDrive = false;
                ParamInputBoxChanged();
                RaisePropertyChanged(nameof(SetAccelerationFailureWarning));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
                RaisePropertyChanged(nameof(RotationOrDriveUnit));
                RaisePropertyChanged(nameof(RotationAndDrive));
            }
        }


        private bool isRotationAndDrive;


        private bool isEquipment;
        public bool IsEquipment
        {
            get => isEquipment;
            set
            {
                isEquipment = value;
                RaisePropertyChanged("IsEquipment");
            }
        }

        private bool isInstalledLabel;
        public bool IsInstalledLabel
        {
            get => isInstalledLabel;
            set
            {
                isInstalledLabel = value;
                RaisePropertyChanged("IsInstalledLabel");
            }
        }

        private string selectedEquipment;
        /// <summary>
        /// Installation choice shown only for the "over" capacity entries; each change maps the
        /// choice to a machine-class row in InstalledComboxChanged.
        /// </summary>
        public string SelectedEquipment
        {
            get => selectedEquipment;
            set
            {
                selectedEquipment = value;
                RaisePropertyChanged(nameof(SelectedEquipment));
                InstalledComboxChanged();
            }
        }

        /// <summary>
        /// 容量のリストを設定
        /// </summary>
        public List<string> CapacitySource
        {
            get => k6cm.CapicitySource;
            set
            {
                k6cm.CapicitySource = value;
                RaisePropertyChanged(nameof(CapacitySource));
            }
        }

        /// <summary>
        /// The list object is also cleared in place by CapacityComboBoxSelectionChanged and
        /// SwitchInstalledIsEnabled, so it must not be null before those run.
        /// </summary>
        public List<string> EquipmentSource
        {
            get => k6cm.EquipmentSource;
            set
            {
                k6cm.EquipmentSource = value;
                RaisePropertyChanged(nameof(EquipmentSource));
            }
        }

        /// <summary>
        /// Switching between motor and machine rebuilds the capacity list, resets the installation
        /// choice and clears the velocity suggestion, in that order, through
        /// SelectedMeasurementTargetChanged.
        /// </summary>
        public string SelectedItemMeasurementTarget
        {

            get => k6cm.SelectedMeasureTarget;
            set
            {
                k6cm.SelectedMeasureTarget = value;
                RaisePropertyChanged(nameof(SelectedItemMeasurementTarget));

                SelectedMeasurementTargetChanged();

                RaisePropertyChanged(nameof(SetVelocityFailureWarning));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
            }
        }


        /// <summary>
        /// Each capacity choice recomputes the velocity suggestion via
        /// CapacityComboBoxSelectionChanged. For example, the motor target with the VBThCombo15
        /// entry picks row 1, giving 1.8 and 4.5.
        /// </summary>
        public string SelectedItemCapacity
        {
  
            get => k6cm.SelectedItemCapacity;

            set
            {
                k6cm.SelectedItemCapacity = value;


                RaisePropertyChanged(nameof(SelectedItemCapacity));

                CapacityComboBoxSelectionChanged();

                RaisePropertyChanged(nameof(SetVelocityFailureWarning));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
            }
        }

        /// <summary>
        /// The setter ignores assignments; the list is filled once in the constructor on
        /// k6cm.MeasureTargetSource, and the binding only reads it.
        /// </summary>
        public List<string> MeasurementTargetSource
        {
            get => k6cm.MeasureTargetSource;
            set
            {
            }
        }
        
        /// <summary>
        /// The setter ignores assignments; the constructor fills k6cm.RotationOrDrive with the
        /// frequency and rotation entries.
        /// </summary>
        public List<string> RotataionOrDriveSource
        {
            get => k6cm.RotationOrDrive;
            set
            {
            }
        }

        /// <summary>
        /// Pole count as text; SetAccResult parses it with int.Parse in frequency mode, so only
        /// numeric entries from MotorPolesSource or an empty string are expected here.
        /// </summary>
        public string SelectedMotorPoles
        {
            get => k6cm.SelectedNumberOfPoles;

            set
            {
                k6cm.SelectedNumberOfPoles = value;
                RaisePropertyChanged(nameof(SelectedMotorPoles));
                if (k6cm.Model == K6cmModels.VB)
                {
                    SetAccResult();
                }

                RaisePropertyChanged(nameof(SetAccelerationFailureWarning));
                RaisePropertyChanged(nameof(SetAccelerationFailureCritial));
            }
        }

        /// <summary>
        /// Changing between rotation and frequency mode resets the speed text to "0" and switches
        /// the pole controls before the new unit is announced.
        /// </summary>
        public string SelectedRotationOrDrive
        {
            get => k6cm.SelectedRotationOrDrive;
            set
            {
                k6cm.SelectedRotationOrDrive = value;
                RotationAndDriveChanged();
                RaisePropertyChanged(nameof(SelectedRotationOrDrive));
                RaisePropertyChanged(nameof(RotationOrDriveUnit));
            }
        }
      
        /// <summary>
        /// Read-only for the binding; the setter discards values, and the index comes from k6cm.
        /// </summary>
        public int SelectedIndexRotationOrDrive
        {
            get => k6cm.SelectedIndexRotationOrDrive;
            set
            {
            }
        }
       
        /// <summary>
        /// Determines the list of source motor poles
        /// </summary>
        public List<string> MotorPolesSource
        {
            get => k6cm.MotorPolesSource;
            set
            {
                k6cm.MotorPolesSource = value;
                RaisePropertyChanged(nameof(MotorPolesSource));
                RaisePropertyChanged(nameof(MotorPolesSource));
            }
        }

        private string selectedMotorDriveFrequency;
        public string SelectedMotorDriveFrequency
        {
            get => selectedMotorDriveFrequency;
            set
            {
                selectedMotorDriveFrequency = value;
                RaisePropertyChanged(nameof(SelectedMotorDriveFrequency));
            }
        }

        /// <summary>
        /// Enables the set-value button; only SwitchBtnSetIsEnabled changes it, from the two
        /// suggestion flags.
        /// </summary>
        private bool isSetValue;

        public bool IsSetValue
        {
            get => isSetValue;
            set
            {
                isSetValue = value;
                RaisePropertyChanged(nameof(IsSetValue));
            }
        }
        /// <summary>
        /// Velocity table indexed by SetVelResult: index 0 is the unused dummy row, 1 to 4 each
        /// hold {warning, critical}. The static arrays are initialised before any instance, so this
        /// list holds their values.
        /// </summary>
        private readonly List<double[]> machineClass = new List<double[]>() { dummy, machineClass1, machineClass2, machineClass3, machineClass4 };
        /// <summary>
        /// Coefficient tables for the acceleration suggestion. Column 0, 1 or 2 is picked by the
        /// diameter × frequency product, and the A arrays are multipliers while the B arrays are
        /// exponent factors; both B arrays are 0 in column 2.
        /// </summary>
        private static readonly double[] A1 = { 0.029594545, 0.166666667, 1.5 };
        private static readonly double[] A2 = { 0.159398785, 0.666666667, 6 };
        private static readonly double[] B1 = { 0.353377256, 0.137326536, 0 };
        private static readonly double[] B2 = { 0.316186664, 0.137326536, 0 };
        /// <summary>
        /// Placeholder at index 0 so that machine-class rows can be addressed directly by their
        /// index 1 to 4.
        /// </summary>
        private static readonly double[] dummy = { 0, 0 };
        private static readonly double[] machineClass1 = { 1.8, 4.5 };

        private static readonly double[] machineClass2 = { 2.8, 7.1 };
        private static readonly double[] machineClass3 = { 4.5, 11.2 };
        private static readonly double[] machineClass4 = { 7.1, 18 };


        /// <summary>
        /// Resolves the machine entry for the id and requires a K6cm device; the setter calls that
        /// follow run the same change chains the UI would trigger, so their order sets the initial
        /// suggestions.
        /// </summary>
        internal AlarmSettingsK6CMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            this.k6cmCommunicationService = serviceContainer.GetItem<IK6cmCommunicationService>();

            MachineAndMonitoringDevice? machineAndMonitoringDevices = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
            Application.Machine.Machine? machine = machineAndMonitoringDevices?.Machine;
            K6cm? k6cm = machineAndMonitoringDevices?.MonitoringDevice as K6cm;

            // A missing entry, missing machine or a device of another type all fail construction
            // with the same exception.
            if(machineAndMonitoringDevices == null || machine == null || k6cm == null)
            {
                throw new ArgumentNullException();
            }

            alarmSettingsInfo = machineAndMonitoringDevices.AlarmSettingsInfo;
            this.k6cm = k6cm;

            // The combo sources must be filled on k6cm before the selection setters below run,
            // because those setters compare against these entries.
            k6cm.RotationOrDrive = new List<string>() { Resources.VBThComboFrequency, Resources.VBThComboRoTation };
            k6cm.MeasureTargetSource = new List<string>() { Application.Properties.Resources.VBThComboMotor, Application.Properties.Resources.VBThComboMachine };
            // Goes through the setter, so this also clears settingsMatchToDevice and attempts an
            // acceleration suggestion.
            MotorShaftDiameter = "0";

            // Sets the default capacity before the measurement target; the target setter later
            // rebuilds the capacity list and ends by clearing the velocity suggestion.
            SelectedItemCapacity = Application.Properties.Resources.VBThCombo15;
            SwitchInstalledIsEnabled(false);
            CurrentModel = k6cm.Model;
            SelectedItemMeasurementTarget = Application.Properties.Resources.VBThComboMotor;
            // Passing null raises change notification for every property, so the view reloads all
            // values set above at once.
            RaisePropertyChanged(null);
            communicationViewModel = new CommunicationViewModel(serviceContainer, k6cm);
        }

        /// <summary>
        /// Flags are cleared only when SetDefaultValuesToAlarmSettings returns true; the settings
        /// type becomes Recommended either way.
        /// </summary>
        public override void SetDefaultValues()
        {
            if (k6cm.SetDefaultValuesToAlarmSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
            }

            this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.DefaultSettings;

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// async void event handler: the read runs inside the communicating dialog with a cancel
        /// id. On any error both flags are cleared and nothing else changes.
        /// </summary>
        public override async void OnReadClicked()
        {
            var commResult = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k6cmCommunicationService.ReadAlarmSettings(
                    this.MonitoringDevice.IpAddress, this.k6cm, cancelId));

            if (commResult.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsAlarmSettingsCompleted = false;

                return;
            }

            // After a successful read the shown limits are the device's own, so forwarding is
            // allowed and all bindings are refreshed.
            this.settingsMatchToDevice = true;
            this.alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.DefaultSettings;

            RaisePropertyChanged(null);
        }
        /// <summary>
        /// Mirrors OnReadClicked but leaves AlarmSettingsType untouched; only settingsMatchToDevice
        /// is set on success.
        /// </summary>
        public override async void OnWriteClicked()
        {
            var commResult = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k6cmCommunicationService.WriteAlarmSettings(
                    this.MonitoringDevice.IpAddress, this.k6cm, cancelId));

            if (commResult.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsAlarmSettingsCompleted = false;

                return;
            }

            this.settingsMatchToDevice = true;

            RaisePropertyChanged(null);
        }

        /// <summary>
        /// Runs the acceleration suggestion only when neither input is an empty string; null values
        /// still pass and are then rejected by the parse in SetAccResult.
        /// </summary>
        private void ParamInputBoxChanged()
        {
            if (MotorShaftDiameter != string.Empty && RotationAndDrive != string.Empty)
            {
                SetAccResult();
            }
        }

        /// <summary>
        /// Builds the VB acceleration suggestion. Both text inputs must parse as integers,
        /// otherwise the previous suggestion and flag stay unchanged. Rotation mode uses the typed
        /// value directly as frequency; frequency mode converts it with the pole count. If the mode
        /// matches neither entry, diameter and frequency stay 0 and column 0 is used.
        /// </summary>
        private void SetAccResult()
        {
            if (k6cm.Model != K6cmModels.VB)
            {
                return;
            }

            // The parsed value is discarded; the TryParse calls only reject non-integer text such
            // as "12.5" before the double.Parse calls below.
            int checkIntValue;
            bool result = int.TryParse(MotorShaftDiameter, out checkIntValue);
            result = result && int.TryParse(RotationAndDrive, out checkIntValue);

            if (result == false)
                return;

            double a1, a2, b1, b2, diameter, rotation, frequency;
            a1 = a2 = b1 = b2 = diameter = rotation = frequency = 0;
            int p = 0;

            if (SelectedRotationOrDrive == Application.Properties.Resources.VBThComboRoTation)
            {
                if (MotorShaftDiameter == string.Empty || RotationAndDrive == string.Empty)
                {
                    SetAccelerationFailureWarning = 0;
                    SetAccelerationFailureCritial = 0;
                    ModeSetForAcc = false;
                    SwitchBtnSetIsEnabled();
                    return;
                }

                diameter = double.Parse(MotorShaftDiameter);
                frequency = double.Parse(RotationAndDrive);
            }

            if (SelectedRotationOrDrive == Application.Properties.Resources.VBThComboFrequency)
            {
                // In frequency mode an empty pole selection also zeroes both suggestions and
                // clears ModeSetForAcc.
                if (string.IsNullOrEmpty(MotorShaftDiameter) || string.IsNullOrEmpty(RotationAndDrive) || string.IsNullOrEmpty(SelectedMotorPoles))
                {
                    SetAccelerationFailureWarning = 0;
                    SetAccelerationFailureCritial = 0;
                    ModeSetForAcc = false;
                    SwitchBtnSetIsEnabled();
                    return;
                }

                diameter = double.Parse(MotorShaftDiameter);
                rotation = double.Parse(RotationAndDrive);
                p = int.Parse(SelectedMotorPoles);
                // Example: 50 typed with 4 poles gives 120 × 50 / 4 = 1500, which is then
                // multiplied by the diameter like a typed speed.
                frequency = (120 * rotation) / (p);
            }

            // select index of A1,A2,B1,B2
            if (diameter * frequency <= 80000)
            {
                // Products up to 80000 use column 0, up to 160000 column 1, and above that column
                // 2. For example, diameter 40 × 1500 = 60000 selects column 0.
                a1 = A1[0];
                a2 = A2[0];

                b1 = B1[0];
                b2 = B2[0];

            }
            else if (diameter * frequency > 80000 && diameter * frequency <= 160000)
            {
                a1 = A1[1];
                a2 = A2[1];

                b1 = B1[1];
                b2 = B2[1];
            }
            else if (diameter * frequency > 160000)
            {
                a1 = A1[2];
                a2 = A2[2];

                b1 = B1[2];
                b2 = B2[2];
            }

            // Value is a × e^(b × diameter × frequency / 10000), rounded to two decimals via "F2".
            // Example with 60000: warning 0.029594545 × e^2.1203 ≈ 0.25, critical 0.159398785 ×
            // e^1.8971 ≈ 1.06. In column 2 the exponent is 0, so the results are always 1.5 and 6.
            SetAccelerationFailureWarning = Convert.ToDouble((a1 * Math.Exp(b1 * diameter * frequency / 10000)).ToString("F2"));
            SetAccelerationFailureCritial = Convert.ToDouble((a2 * Math.Exp(b2 * diameter * frequency / 10000)).ToString("F2"));

            ModeSetForAcc = true;
            SwitchBtnSetIsEnabled();
        }

        /// <summary>
        /// Recomputes button enablement from both suggestion flags; must be called after either
        /// flag changes.
        /// </summary>
        private void SwitchBtnSetIsEnabled()
        {
            if (ModeSetForAcc || ModeSetForVel)
            {
                IsSetValue = true;
            }
            else
            {
                IsSetValue = false;
            }
        }

        /// <summary>
        /// Index -1 zeroes the velocity suggestion and clears its flag; 1 to 4 copy that
        /// machineClass row. Index 0 changes nothing except re-evaluating the button.
        /// </summary>
        private void SetVelResult(int index)
        {
            if (k6cm.Model != K6cmModels.VB)
            {
                return;
            }

            if (index == -1)
            {

                SetVelocityFailureWarning = 0;
                SetVelocityFailureCritial = 0;
                ModeSetForVel = false;
            }
            else if (index >= 1)
            {
                // Example: index 3 (high rigidity) gives warning 4.5 and critical 11.2.
                SetVelocityFailureWarning = machineClass[index][0];
                SetVelocityFailureCritial = machineClass[index][1];
                ModeSetForVel = true;
            }
            SwitchBtnSetIsEnabled();
        }


        /// <summary>
        /// For the VB model, opens Explorer with the reference PDF selected from the application
        /// folder; a missing folder or file returns silently, and start-up failures are swallowed.
        /// </summary>
        private void OnRefer()
        {
            if (k6cm.Model != K6cmModels.VB)
            {
                return;
            }

            // AppContext.BaseDirectory ends with a separator, so GetDirectoryName returns that
            // same folder.
            string? basePath = Path.GetDirectoryName(AppContext.BaseDirectory);

            if (basePath is null)
            {
                return;
            }

            string filePath = Path.Combine(basePath, "MotorShaftDiameter.pdf");

            if (!File.Exists(filePath))
            {
                return;
            }
            try
            {
                // Explorer's "/select," switch opens the containing folder with the file
                // highlighted rather than opening the file itself.
                Process.Start("explorer.exe", "/select," + filePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the capacity choice to a machine-class index. Motor: VBThCombo15 → 1, VBThCombo75 →
        /// 2, "over" → -1 and shows the installation choice. Machine: VBThCombo300 → 2, "over" → -1
        /// and shows the installation choice. Unmatched entries keep -1.
        /// </summary>
        private void CapacityComboBoxSelectionChanged()
        {
            // Clears the existing equipment list in place; SwitchInstalledIsEnabled then swaps in
            // a new list.
            EquipmentSource.Clear();
            int index = -1;

            if (CapacitySource != null)
            {
                if (SelectedItemMeasurementTarget == Application.Properties.Resources.VBThComboMotor && SelectedItemCapacity != null)
                {
                    // The "over" entries have no fixed class; the velocity suggestion waits for
                    // the installation choice.
                    if (SelectedItemCapacity.ToString() == Application.Properties.Resources.VBThCombo75over)
                    {
                        index = -1;
                        SwitchInstalledIsEnabled(true);
                    }
                    else
                    {
                        if (SelectedItemCapacity.ToString() == string.Empty)
                            index = -1;
                        if (SelectedItemCapacity.ToString() == Application.Properties.Resources.VBThCombo15)
                            index = 1;
                        if (SelectedItemCapacity.ToString() == Application.Properties.Resources.VBThCombo75)
                            index = 2;
                        SwitchInstalledIsEnabled(false);
                    }
                }
                if (SelectedItemMeasurementTarget == Application.Properties.Resources.VBThComboMachine && SelectedItemCapacity != null)
                {
                    if (SelectedItemCapacity.ToString() == Application.Properties.Resources.VBThCombo300over)
                    {
                        index = -1;
                        SwitchInstalledIsEnabled(true);
                    }
                    else
                    {
                        if (SelectedItemCapacity.ToString() == string.Empty)
                            index = -1;
                        if (SelectedItemCapacity.ToString() == Application.Properties.Resources.VBThCombo300)
                            index = 2;

                        SwitchInstalledIsEnabled(false);
                    }
                }

            }
            // An empty-string capacity skips the velocity update entirely, while a null capacity
            // still reaches SetVelResult(-1).
            if (SelectedItemCapacity != "")
            {
                SetVelResult(index);
            }
        }

        /// <summary>
        /// Runs when switching between rotation and frequency. The "0" reset goes through the
        /// RotationAndDrive setter and triggers one suggestion before the unit and pole controls
        /// change; the final SetAccResult recalculates with the new mode.
        /// </summary>
        private void RotationAndDriveChanged()
        {
            RotationAndDrive = "0";
            BackupTextBoxRotation = "";
            if (SelectedRotationOrDrive != null)
            {
                if (SelectedRotationOrDrive == Application.Properties.Resources.VBThComboRoTation)
                {
                    RotationOrDriveUnit = Application.Properties.Resources.VBThUnitRotation;
                    SwitchMotorPolesIsEnabled(false);
                }
                if (SelectedRotationOrDrive == Application.Properties.Resources.VBThComboFrequency)
                {

                    RotationOrDriveUnit = Application.Properties.Resources.VBThUnitHz;
                    SwitchMotorPolesIsEnabled(true);
                }

            }
            // With a "0" speed the product is 0, so column 0 gives 0.03 and 0.16 (e^0 = 1,
            // rounded) for any diameter.
            if (k6cm.Model == K6cmModels.VB)
            {
                SetAccResult();
            }
        }

        /// <summary>
        /// Frequency mode needs a pole count, so the pole controls and list are shown only when
        /// mode is true; the rotation mode empties both list and selection.
        /// </summary>
        private void SwitchMotorPolesIsEnabled(bool mode)
        {
            this.IsMotorPolesLabel = mode;
            this.IsPoleComboBox = mode;
            this.IsPolesLabel = mode;

            if (mode)
            {
                MotorPolesSource = K6cm.DefaultMotorPolesSources;
                // Goes through the SelectedMotorPoles setter, which already recalculates the VB
                // acceleration suggestion with the default pole count.
                SelectedMotorPoles = K6cm.DefaultNumberOfPoles;
            }
            else
            {
                MotorPolesSource = Array.Empty<string>().ToList();
                SelectedMotorPoles = "";
            }
            RaisePropertyChanged(nameof(MotorPolesSource));
        }

        /// <summary>
        /// High rigidity maps to row 3 and soft rigidity to row 4; anything else, including the
        /// empty reset value, gives -1 and zeroes the velocity suggestion.
        /// </summary>
        private void InstalledComboxChanged()
        {
            int index = -1;
            if (SelectedEquipment != null)
            {
                if (SelectedEquipment == Application.Properties.Resources.VBThComboHighRigidity)
                    index = 3;
                if (SelectedEquipment == Application.Properties.Resources.VBThComboSoftRigidity)
                    index = 4;
            }

            if (SelectedItemCapacity != "")
            {
                SetVelResult(index);
            }
        }

        /// <summary>
        /// Shows or hides the installation choice. IsEquipment is briefly set true and then ends
        /// equal to mode.
        /// </summary>
        private void SwitchInstalledIsEnabled(bool mode)
        {
            this.IsInstalledLabel = mode;
            EquipmentSource.Clear();
            IsEquipment = true;

            if (mode)
            {
                this.IsEquipment = true;
                EquipmentSource = new List<string>() { Application.Properties.Resources.VBThComboHighRigidity, Application.Properties.Resources.VBThComboSoftRigidity };
                // Resetting to "" runs InstalledComboxChanged, which clears the velocity
                // suggestion until a rigidity is chosen.
                SelectedEquipment = "";
            }
            else
            {
                // When hidden, the list holds one empty entry rather than being empty.
                EquipmentSource = new List<string>() { "" };
            }
            this.IsEquipment = mode;
        }

        /// <summary>
        /// Order matters: rebuilding the capacity list selects a default and sets a velocity
        /// suggestion, then the installation reset and SetVelResult(-1) run last, so the velocity
        /// suggestion ends at zero.
        /// </summary>
        private void SelectedMeasurementTargetChanged()
        {
            SwitchComboBoxCapacity(SelectedItemMeasurementTarget);
            SwitchInstalledIsEnabled(false);
            SetVelResult(-1);
        }

        /// <summary>
        /// Fills the capacity list for the motor or machine target. The default capacity is set
        /// while the old list is cleared, so its change handler runs before the new list is
        /// assigned.
        /// </summary>
        private void SwitchComboBoxCapacity(string mode)
        {
            CapacitySource.Clear();
            List<string> stl = new();
            if (mode == Application.Properties.Resources.VBThComboMotor)
            {
                stl.Add(Application.Properties.Resources.VBThCombo15);
                stl.Add(Application.Properties.Resources.VBThCombo75);
                stl.Add(Application.Properties.Resources.VBThCombo75over);
                SelectedItemCapacity = Application.Properties.Resources.VBThCombo15;
            }
            if (mode == Application.Properties.Resources.VBThComboMachine)
            {
                stl.Add(Application.Properties.Resources.VBThCombo300);
                stl.Add(Application.Properties.Resources.VBThCombo300over);
                SelectedItemCapacity = Application.Properties.Resources.VBThCombo300;
            }
            // Assigning through the setter stores the new list on k6cm and notifies the combo box.
            CapacitySource = stl;
        }

        /// <summary>
        /// Copies the four suggestions into the real limits through their setters, so each
        /// assignment clears the device-match flags. For example, after class row 1, the velocity
        /// warning becomes 1.8 and the critical 4.5.
        /// </summary>
        private void SetValueCommand()
        {
            AccelerationFailureWarningValue = SetAccelerationFailureWarning;
            AccelerationAlarmCriticalValue = SetAccelerationFailureCritial;
            VelocityFailureWarningValue = SetVelocityFailureWarning;
            VelocityFailureCriticalValue = SetVelocityFailureCritial;
        }

        /// <summary>
        /// Backs CanWrite and always reports true.
        /// </summary>
        private bool GetCanWrite()
        {
            return true;
        }
    }
}
