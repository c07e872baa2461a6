/*
 * Backs the initial settings page for a K7tm device by binding each page control to a value held
 * in the K7tm model or in one of its two channel parameter entries. Each setter first asks the
 * monitoring device service whether the change needs confirmation. If it does, the setter only
 * opens a popup, and OnConfirmationClosed hands the stored value to the service when the user
 * presses Ok. Otherwise the setter writes the value at once. The settingsMatchToDevice flag, which
 * this class uses but does not declare, is cleared by every applied edit and set only after a read
 * or write through the K7tm communication service succeeds. CanForward is that flag OR-ed with the
 * device's IsInitialSettingsCompleted.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice.K7TM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>   
    /// The InitialSettingsViewModel is initial setting page ViewModel.
    /// </summary>
    internal class InitialSettingsK7TMViewModel : InitialSettingsBaseViewModel
    {
        /// <summary>    
        /// Holds K7TM communication service.  
        /// </summary>
        private readonly IK7tmCommunicationService communicationService;

        /// <summary>    
        /// Holds K7TM device.  
        /// </summary>
        private readonly K7tm device;

        /// <summary>    
        /// Holds communication view model.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;

        #region CanForward
        /// <summary>    
        /// Gets whether can move to the next screen.  
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;
        #endregion

        #region MonitoringDevice
        /// <summary>    
        /// Gets monitoring device that the view requires.
        /// </summary>
        public override IMonitoringDevice MonitoringDevice => device;
        #endregion

        #region ModbusRtuSlave
        /// <summary>    
        /// Gets Modbus Rtu Slave that the view requires.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => device;
        #endregion

        #region SelectedMaxNumOfChannel
        /// <summary>    
        /// Gets or sets Max number of channel that will be measured.
        /// </summary>
        public MaxNumOfChannelRange SelectedMaxNumOfChannel
        {
            // Reads straight from the model on every get, so once a notification is raised the
            // control shows whatever the device object now holds, including a change applied later
            // through the confirmation popup.
            get => device.MaxNumOfChannels;
            // Every setter in this class follows the same order: confirmation check, then either
            // popup and return, or apply, clear settingsMatchToDevice and notify.
            set
            {
                // Device-level settings use the plain check with the property name and new value
                // only. When it returns true, nothing on the device changes here; the value
                // travels with the popup and is applied only if the user confirms.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.MaxNumOfChannels), value))
                {
                    // Called with no owning object, so OnConfirmationClosed later takes the
                    // device-level ModifyInitialSettings branch.
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.MaxNumOfChannels), value);
                    // Returning here skips the notifications below; the model still holds the old
                    // value until the popup closes with Ok.
                    return;
                }
                // Direct path: the value is applied now, so the page no longer matches what was
                // last read from or written to the device.
                device.MaxNumOfChannels = value;
                // Example: after a successful read the flag is true and CanForward is true; this
                // edit drops it to false unless IsInitialSettingsCompleted is already true.
                settingsMatchToDevice = false;

                // The three temperature-method properties are computed from the device on every
                // get, so they are re-announced here to make bindings re-read them. The confirmed
                // path in OnConfirmationClosed does not re-announce them by name.
                RaisePropertyChanged(nameof(HasTemperatureMethod));
                RaisePropertyChanged(nameof(CH1TemperatureMethod));
                RaisePropertyChanged(nameof(CH2TemperatureMethod));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedCTInput_CH1
        /// <summary>    
        /// Gets or sets CT imput for channel 1.
        /// </summary>
        public CTInputRange SelectedCTInput_CH1
        {
            // Index 0 stands for channel 1 and index 1 for channel 2 throughout this class, so
            // ChannelParameters must hold at least two entries or these accessors fail when
            // indexing.
            get => device.ChannelParameters[0].CTInput;
            set
            {
                // The channel entry is taken first because it is both the object being changed and
                // the owner passed to the confirmation check and the popup.
                K7tmChannelParameter obj = device.ChannelParameters[0];

                // Channel-level settings use the Object variant, which also receives the entry
                // that owns CTInput, since the property does not live on the device itself.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.CTInput), value, obj))
                {
                    // setMethodName and valueType stay null for enum settings, unlike the
                    // QuantityParameter setters, which name SetValue and int.
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.CTInput), value, obj);
                    return;
                }

                // Assigned directly on the channel entry, which is the same object the getter
                // reads, so the change is visible through SelectedCTInput_CH1 at once.
                obj.CTInput = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedCTInput_CH2
        /// <summary>    
        /// Gets or sets CT imput for channel 2.
        /// </summary>
        public CTInputRange SelectedCTInput_CH2
        {
            get => device.ChannelParameters[1].CTInput;
            set
            {
                // Same flow as channel 1, but against ChannelParameters[1].
                K7tmChannelParameter obj = device.ChannelParameters[1];

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.CTInput), value, obj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.CTInput), value, obj);
                    return;
                }

                obj.CTInput = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedVoltageInput_CH1
        /// <summary>    
        /// Gets or sets voltage imput for channel 1.
        /// </summary>
        public VoltageInputRange SelectedVoltageInput_CH1
        {
            get => device.ChannelParameters[0].VoltageInput;
            set
            {
                // Voltage input follows the CT input pattern: the channel entry is the owner
                // object and the enum is assigned directly when no confirmation is needed.
                K7tmChannelParameter obj = device.ChannelParameters[0];

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.VoltageInput), value, obj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.VoltageInput), value, obj);
                    return;
                }

                obj.VoltageInput = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedVoltageInput_CH2
        /// <summary>    
        /// Gets or sets voltage imput for channel 2.
        /// </summary>
        public VoltageInputRange SelectedVoltageInput_CH2
        {
            get => device.ChannelParameters[1].VoltageInput;
            set
            {
                // Channel 2 counterpart of the voltage input setter, on ChannelParameters[1].
                K7tmChannelParameter obj = device.ChannelParameters[1];

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.VoltageInput), value, obj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.VoltageInput), value, obj);
                    return;
                }

                obj.VoltageInput = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region MeasurementValueCalculationCycle_CH1
        /// <summary>    
        /// Gets measurement value calculation cycle for channel 1.
        /// </summary>
        public QuantityParameter MeasurementValueCalculationCycle_CH1 => device.ChannelParameters[0].MeasurementValueCalculationCycle;
        #endregion

        #region SelectedMeasurementValueCalculationCycle_CH1
        /// <summary>    
        /// Gets or sets measurement value calculation cycle for channel 1.
        /// </summary>
        public int SelectedMeasurementValueCalculationCycle_CH1
        {
            // Only the integer Value is bound here; the whole QuantityParameter is exposed
            // separately as MeasurementValueCalculationCycle_CH1.
            get => device.ChannelParameters[0].MeasurementValueCalculationCycle.Value;
            set
            {
                // For quantity settings the owner object is the QuantityParameter, not the channel
                // entry, and the property checked is its Value.
                QuantityParameter obj = device.ChannelParameters[0].MeasurementValueCalculationCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    // Also names SetValue and the int type, matching the direct path below, which
                    // applies the number through SetValue rather than by assigning Value.
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                // Whatever SetValue does with the number, such as any range handling, belongs to
                // QuantityParameter, and the getter simply reads Value back afterwards.
                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region MeasurementValueCalculationCycle_CH2
        /// <summary>    
        /// Gets measurement value calculation cycle for channel 2.
        /// </summary>
        public QuantityParameter MeasurementValueCalculationCycle_CH2 => device.ChannelParameters[1].MeasurementValueCalculationCycle;
        #endregion

        #region SelectedMeasurementValueCalculationCycle_CH2
        /// <summary>    
        /// Gets or sets measurement value calculation cycle for channel 2.
        /// </summary>
        public int SelectedMeasurementValueCalculationCycle_CH2
        {
            get => device.ChannelParameters[1].MeasurementValueCalculationCycle.Value;
            set
            {
                // Channel 2 counterpart, using the calculation cycle QuantityParameter of
                // ChannelParameters[1].
                QuantityParameter obj = device.ChannelParameters[1].MeasurementValueCalculationCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedStabilizationDiscriminationMethod_CH1
        /// <summary>    
        /// Gets or sets stabilization discrimination method for channel 1.
        /// </summary>
        public StabilizationDiscriminationMethodRange SelectedStabilizationDiscriminationMethod_CH1
        {
            get => device.ChannelParameters[0].StabilizationDiscriminationMethod;
            set
            {
                // The stabilization method lives on the channel entry, so that entry is the owner
                // passed to the check and the popup.
                K7tmChannelParameter obj = device.ChannelParameters[0];

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.StabilizationDiscriminationMethod), value, obj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.StabilizationDiscriminationMethod), value, obj);
                    return;
                }

                // Applied directly on the channel 1 entry when no confirmation is needed.
                obj.StabilizationDiscriminationMethod = value;
                settingsMatchToDevice = false;
                // Changing the method can change the temperature flags, so HasTemperatureMethod
                // and only this channel's CH1TemperatureMethod are re-announced.
                // CH2TemperatureMethod is left alone.
                RaisePropertyChanged(nameof(HasTemperatureMethod));
                RaisePropertyChanged(nameof(CH1TemperatureMethod));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedStabilizationDiscriminationMethod_CH2
        /// <summary>    
        /// Gets or sets stabilization discrimination method for channel 2.
        /// </summary>
        public StabilizationDiscriminationMethodRange SelectedStabilizationDiscriminationMethod_CH2
        {
            get => device.ChannelParameters[1].StabilizationDiscriminationMethod;
            set
            {
                // Channel 2 counterpart, owning object ChannelParameters[1].
                K7tmChannelParameter obj = device.ChannelParameters[1];

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(K7tmChannelParameter.StabilizationDiscriminationMethod), value, obj))
                {
                    ShowSettingsConfirmation<K7tmChannelParameter>(nameof(K7tmChannelParameter.StabilizationDiscriminationMethod), value, obj);
                    return;
                }

                obj.StabilizationDiscriminationMethod = value;
                settingsMatchToDevice = false;
                // Mirrors channel 1, re-announcing HasTemperatureMethod and CH2TemperatureMethod
                // only.
                RaisePropertyChanged(nameof(HasTemperatureMethod));
                RaisePropertyChanged(nameof(CH2TemperatureMethod));
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region LogCycle_CH1
        /// <summary>    
        /// Gets log cycle for channel 1.
        /// </summary>
        public QuantityParameter LogCycle_CH1 => device.ChannelParameters[0].LogCycle;
        #endregion

        #region ValueOfLogCycle_CH1
        /// <summary>    
        /// Gets or sets log cycle value for channel 1.
        /// </summary>
        public int ValueOfLogCycle_CH1
        {
            get => device.ChannelParameters[0].LogCycle.Value;
            set
            {
                // The log cycle is another QuantityParameter, so it follows the SetValue pattern
                // with the QuantityParameter as the owner.
                QuantityParameter obj = device.ChannelParameters[0].LogCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region LogCycle_CH2
        /// <summary>    
        /// Gets log cycle for channel 2.
        /// </summary>
        public QuantityParameter LogCycle_CH2 => device.ChannelParameters[1].LogCycle;
        #endregion

        #region ValueOfLogCycle_CH2
        /// <summary>    
        /// Gets or sets log cycle value for channel 2.
        /// </summary>
        public int ValueOfLogCycle_CH2
        {
            get => device.ChannelParameters[1].LogCycle.Value;
            set
            {
                // Channel 2 log cycle, same pattern on ChannelParameters[1].
                QuantityParameter obj = device.ChannelParameters[1].LogCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedCommunicationSpeed
        /// <summary>    
        /// Gets or sets selected communication speed.
        /// </summary>
        public CommunicationSpeedRange SelectedCommunicationSpeed
        {
            get => device.CommunicationSpeed;
            set
            {
                // Communication speed is a device-level enum, so it uses the plain check and
                // ShowSettingsConfirmation without an owner.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.CommunicationSpeed), value))
                {
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.CommunicationSpeed), value);
                    return;
                }

                device.CommunicationSpeed = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedCommunicationParity
        /// <summary>    
        /// Gets or sets selected communication parity.
        /// </summary>
        public CommunicationParityRange SelectedCommunicationParity
        {
            get => device.CommunicationParity;
            set
            {
                // Parity follows the same device-level pattern as communication speed.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.CommunicationParity), value))
                {
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.CommunicationParity), value);
                    return;
                }

                device.CommunicationParity = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SendWaitTime
        /// <summary>    
        /// Gets send wait time.
        /// </summary>
        public QuantityParameter SendWaitTime => device.SendWaitTime;
        #endregion

        #region SelectedSendWaitTime
        /// <summary>    
        /// Gets or sets selected send wait time.
        /// </summary>
        public int SelectedSendWaitTime
        {
            get => device.SendWaitTime.Value;
            set
            {
                // The send wait time is held on the device rather than on a channel, yet it uses
                // the Object variant because its owner is the QuantityParameter itself.
                QuantityParameter obj = device.SendWaitTime;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region TemperatureSetPoint_CH1
        /// <summary>    
        /// Gets temperature setpoint for channel 1.
        /// </summary>
        public QuantityParameter TemperatureSetPoint_CH1 => device.ChannelParameters[0].TemperatureSetPoint;
        #endregion

        #region SelectedTemperatureSetPoint_CH1
        /// <summary>    
        /// Gets or sets temperature setpoint for channel 1.
        /// </summary>
        public int SelectedTemperatureSetPoint_CH1
        {
            get => device.ChannelParameters[0].TemperatureSetPoint.Value;
            set
            {
                // The channel 1 temperature setpoint is a QuantityParameter applied through
                // SetValue.
                QuantityParameter obj = device.ChannelParameters[0].TemperatureSetPoint;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region TemperatureSetPoint_CH2
        /// <summary>    
        /// Gets temperature setpoint for channel 2.
        /// </summary>
        public QuantityParameter TemperatureSetPoint_CH2 => device.ChannelParameters[1].TemperatureSetPoint;
        #endregion

        #region SelectedTemperatureSetPoint_CH2
        /// <summary>    
        /// Gets or sets temperature setpoint for channel 2.
        /// </summary>
        public int SelectedTemperatureSetPoint_CH2
        {
            get => device.ChannelParameters[1].TemperatureSetPoint.Value;
            set
            {
                // The channel 2 temperature setpoint, same pattern on ChannelParameters[1].
                QuantityParameter obj = device.ChannelParameters[1].TemperatureSetPoint;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region TemperatureDataWriteCycle_CH1
        /// <summary>    
        /// Gets temperature data write cycle for channel 1.
        /// </summary>
        public QuantityParameter TemperatureDataWriteCycle_CH1 => device.ChannelParameters[0].TemperatureDataWriteCycle;
        #endregion

        #region SelectedTemperatureDataWriteCycle_CH1
        /// <summary>    
        /// Gets or sets temperature data write cycle for channel 1.
        /// </summary>
        public int SelectedTemperatureDataWriteCycle_CH1
        {
            get => device.ChannelParameters[0].TemperatureDataWriteCycle.Value;
            set
            {
                // The channel 1 temperature data write cycle, a QuantityParameter applied through
                // SetValue.
                QuantityParameter obj = device.ChannelParameters[0].TemperatureDataWriteCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region TemperatureDataWriteCycle_CH2
        /// <summary>    
        /// Gets temperature data write cycle for channel 2.
        /// </summary>
        public QuantityParameter TemperatureDataWriteCycle_CH2 => device.ChannelParameters[1].TemperatureDataWriteCycle;
        #endregion

        #region SelectedTemperatureDataWriteCycle_CH2
        /// <summary>    
        /// Gets or sets temperature data write cycle for channel 2.
        /// </summary>
        public int SelectedTemperatureDataWriteCycle_CH2
        {
            get => device.ChannelParameters[1].TemperatureDataWriteCycle.Value;
            set
            {
                // The channel 2 temperature data write cycle, same pattern on
                // ChannelParameters[1].
                QuantityParameter obj = device.ChannelParameters[1].TemperatureDataWriteCycle;

                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmationObject(device, nameof(QuantityParameter.Value), value, obj))
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, obj, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }

                obj.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedAlarmPolarity
        /// <summary>    
        /// Gets or sets selected alarm polarity.
        /// </summary>
        public AlarmPolarityRange SelectedAlarmPolarity
        {
            get => device.AlarmPolarity;
            set
            {
                // Alarm polarity is device-level: plain check and no owner object.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.AlarmPolarity), value))
                {
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.AlarmPolarity), value);
                    return;
                }

                device.AlarmPolarity = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedAlarmOutputLevel
        /// <summary>    
        /// Gets or sets selected alarm output level.
        /// </summary>
        public AlarmOutputLevelRange SelectedAlarmOutputLevel
        {
            get => device.AlarmOutputLevel;
            set
            {
                // Alarm output level is device-level, handled like alarm polarity.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.AlarmOutputLevel), value))
                {
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.AlarmOutputLevel), value);
                    return;
                }

                device.AlarmOutputLevel = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region SelectedUseRunningTime
        /// <summary>    
        /// Gets or sets whether use running time.
        /// </summary>
        public UseRunningTimeRange SelectedUseRunningTime
        {
            get => device.UseRunningTime;
            set
            {
                // The running-time option is device-level, handled like the other enum settings on
                // K7tm.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation(device, nameof(K7tm.UseRunningTime), value))
                {
                    ShowSettingsConfirmation<K7tm>(nameof(K7tm.UseRunningTime), value);
                    return;
                }

                device.UseRunningTime = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }
        #endregion

        #region InitialSettingsK7TMViewModel
        /// <summary>
        /// Create an instance of InitialSettingsViewModel class.
        /// </summary>
        /// <param name="serviceContainer">Dependency injection container object.</param>
        /// <param name="machineAndDeviceId">Machine and device id.</param>
        internal InitialSettingsK7TMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            // The communication service is fetched from the same container passed to the base
            // constructor. projectService and machineAndDeviceId, which this class uses but does
            // not declare, must be usable by this point.
            communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();

            // ?. gives null when no entry has this id, and the as-cast gives null when the entry
            // holds a device of another model, so both cases reach the exception below.
            var d = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as K7tm;
            // Almost every member dereferences device, so construction is stopped rather than
            // leaving a view model with no device. The exception carries no parameter name.
            if (d == null)
                throw new ArgumentNullException();
            device = d;
            // Built over the same K7tm instance. OnReadClicked and OnWriteClicked route every
            // transfer through its ShowCommunicatingWith.
            communicationViewModel = new CommunicationViewModel(serviceContainer, d);
        }
        #endregion

        #region SetDefaultValues
        /// <summary>
        /// Initialize data model.
        /// </summary>
        public override void SetDefaultValues()
        {
            // The flags are cleared only when the device reports that defaults were applied; a
            // false return leaves both flags as they were.
            if(device.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                // Clearing IsInitialSettingsCompleted as well makes CanForward false until a later
                // successful read or write sets settingsMatchToDevice.
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            // The parameterless notification is raised whether or not defaults were applied.
            RaisePropertyChanged();
        }
        #endregion

        #region OnReadClicked
        /// <summary>    
        /// Will be called and read initial settings from devices.
        /// </summary>
        public override async void OnReadClicked()
        {
            // The transfer is passed as a delegate, so ShowCommunicatingWith supplies the cancel
            // id and runs the read inside its own handling. Because the method is async void,
            // callers cannot await it.
            CommunicationResults res = await communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
            {
                // The slave address Value is cast to byte. In an unchecked context a value above
                // 255 wraps, for example 300 becomes 44. The device is passed along with the
                // address and IP.
                return await communicationService.ReadInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId);
            });

            // Any reported error clears both flags, which makes CanForward false. The method
            // returns before the parameterless notification below.
            if (res.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                return;
            }

            // Success marks the page as matching the device, which on its own makes CanForward
            // true even while IsInitialSettingsCompleted is false. IsInitialSettingsCompleted
            // itself is not set here.
            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }
        #endregion

        #region OnWriteClicked
        /// <summary>    
        /// Will be called and write initial settings to device.
        /// </summary>
        public override async void OnWriteClicked()
        {
            // Uses the same wrapper and the same address cast as the read, but calls
            // WriteInitialSettings with the current model.
            CommunicationResults res = await communicationViewModel.ShowCommunicatingWith(async (cancelId) =>
            {
                return await communicationService.WriteInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId);
            });

            // A failed write clears both flags and also announces CanForward by name before
            // returning.
            if (res.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // After a successful write the device holds the model's values, so the page counts as
            // matching. IsInitialSettingsCompleted is not changed by this class.
            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }
        #endregion

        /// <summary>    
        /// Will be called and show confirmation popup.
        /// </summary>
        /// <typeparam name="T">Property type.</typeparam>
        /// <param name="propertyName">Property name.</param>
        /// <param name="value">Property value.</param>
        /// <param name="obj">Parent object having property.</param>
        /// <param name="setMethodName">Method for setting value</param>
        /// <param name="valueType">Type of value</param>
        private void ShowSettingsConfirmation<T>(string propertyName, object value, object? obj = null, string? setMethodName = null, Type? valueType = null)
        {
            // BasicSettingsPages.Initial identifies the page that asked, and ModelDevice tags the
            // popup as a K7TM change.
            var vm = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial)
            {
                ModelDevice = Models.K7TM
            };
            // The handler captures the property name, value, owner object and setter details.
            // Nothing is written to the model until it runs.
            vm.CloseRequested += (s, e) =>
            {
                // T is passed through unchanged, so the service knows whether the owner is K7tm,
                // K7tmChannelParameter or QuantityParameter.
                OnConfirmationClosed<T>(e, propertyName, value, obj, setMethodName, valueType);
            };
            // The popup is shown with this view model as the owner. The calling setter returns
            // right after this, with the model still unchanged.
            modalPopupService.ShowModalPopup(this, vm);
        }

        /// <summary>    
        /// Will be called when the confirmation popup closed.
        /// </summary>
        /// <typeparam name="T">Type of the object having property.</typeparam>
        /// <param name="args">Parameter of close event returned from the modal popup.</param>
        /// <param name="propertyName">Property name.</param>
        /// <param name="value">Property value.</param>
        /// <param name="obj">Parent object having property.</param>
        /// <param name="setMethodName">Method for setting value</param>
        /// <param name="valueType">Type of value</param>
        public void OnConfirmationClosed<T>(PopupWindowCloseEvnetArgs args, string propertyName, object value, object? obj, string? setMethodName, Type? valueType)
        {
            // A null args, or any close reason other than Ok, discards the pending change.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // A null owner means a device-level property on K7tm, as sent by the setters that
                // pass only a name and value.
                if (obj == null)
                {
                    // Uses machineAndDeviceId as well as the device, unlike the setters'
                    // confirmation check, which used the device alone.
                    monitoringDeviceService.ModifyInitialSettings<T>(device, propertyName, value, machineAndDeviceId);
                }
                else
                {
                    // Channel and quantity edits pass the owner object, plus SetValue and
                    // typeof(int) for quantities, so the service can apply the change on the right
                    // object.
                    monitoringDeviceService.ModifyInitialSettingsObject<T>(device, propertyName, value, machineAndDeviceId, obj, setMethodName, valueType);
                }
                // Same bookkeeping as the direct setter path: an applied change means the page no
                // longer matches the device.
                settingsMatchToDevice = false;
                // Only CanForward is announced by name here. The temperature-method properties
                // that the direct setters re-announce are not named on this path.
                RaisePropertyChanged(nameof(CanForward));
            }

            // A parameterless notification is raised after either outcome, Ok or cancel.
            RaisePropertyChanged();
        }

        #region HasTemperatureMethod
        /// <summary>    
        /// Gets whether has temperature methos.  
        /// </summary>
        public bool HasTemperatureMethod => device.IsTemperatureMethod(0);
        #endregion

        #region CH1TemperatureMethod
        /// <summary>    
        /// Gets whether CH.1 has temperature methos.  
        /// </summary>
        public bool CH1TemperatureMethod => device.IsTemperatureMethod(1);
        #endregion

        #region CH2TemperatureMethod
        /// <summary>    
        /// Gets whether CH.2 has temperature methos.  
        /// </summary>
        public bool CH2TemperatureMethod => device.IsTemperatureMethod(2);
        #endregion
    }
}
