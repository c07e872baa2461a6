/*
 * Edits the initial settings of one K7dd device from the project: wiring method, current and
 * voltage input ranges, and the parameter calculation cycle. Each setter either writes directly to
 * the device model and marks the page out of sync, or opens a confirmation popup whose Ok close
 * lets the monitoring-device service apply the value. Reads and writes go through
 * CommunicationViewModel and the K7DD communication service. Unlike the K6 pages, they also send
 * the device's Modbus RTU slave address, cast to a byte. An error clears both sync flags.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.Measurement;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using static DDTool.Domain.MonitoringDevice.Models;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK7DDViewModel : InitialSettingsBaseViewModel
    {
        private readonly IK7ddCommunicationService k7ddCommunicationService;
        private readonly K7dd k7dd;
        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// The OR of the two flags. An edit clears only settingsMatchToDevice, so a device already
        /// marked complete stays forwardable.
        /// </summary>
        public override bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsInitialSettingsCompleted;

        public override IMonitoringDevice MonitoringDevice => this.k7dd;
        /// <summary>
        /// The same k7dd object seen through IModbusRtuSlave; read and write use it only to get the
        /// slave address.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => this.k7dd;

        #region Settings Properties

        /// <summary>
        /// The setter asks the service whether the change needs confirmation. If not, it stores the
        /// value, clears the match flag and notifies CanForward. If so, it passes the value to
        /// ShowSettingsConfirmation, and nothing is stored until an Ok close. The nameof string
        /// must stay the K7dd member name the service knows.
        /// </summary>
        public WiringMethods SelectedWiringMethod
        {
            get => this.k7dd.WiringMethod;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k7dd,
                                                                                       nameof(this.k7dd.WiringMethod),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k7dd.WiringMethod),
                                                  value);
                }
                else
                {
                    this.k7dd.WiringMethod = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentInputRange.
        /// </summary>
        public CurrentInputRanges SelectedCurrentInputRange
        {
            get => this.k7dd.CurrentInputRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k7dd,
                                                                                       nameof(this.k7dd.CurrentInputRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k7dd.CurrentInputRange),
                                                  value);
                }
                else
                {
                    this.k7dd.CurrentInputRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        /// <summary>
        /// Same confirm-or-apply flow, keyed by VoltageInputRange.
        /// </summary>
        public VoltageInputRanges SelectedVoltageInputRange
        {
            get => this.k7dd.VoltageInputRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k7dd,
                                                                                       nameof(this.k7dd.VoltageInputRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k7dd.VoltageInputRange),
                                                  value);
                }
                else
                {
                    this.k7dd.VoltageInputRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        
        /// <summary>
        /// Exposes the parameter object itself, next to the plain int in
        /// ParameterCalculationCycleValue.
        /// </summary>
        public QuantityParameter ParameterCalculationCycle => this.k7dd.ParameterCalculationCycle;
        public int ParameterCalculationCycleValue
        { 
            get => this.k7dd.ParameterCalculationCycle.Value;
            set
            {
                // The check and the popup both receive the member name ParameterCalculationCycle
                // with the raw int, not a QuantityParameter, so the service is given an int for
                // this setting.
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k7dd,
                                                                                       nameof(this.k7dd.ParameterCalculationCycle),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k7dd.ParameterCalculationCycle),
                                                  value);
                }
                else
                {
                    // The value is stored through SetValue on the existing parameter object rather
                    // than by replacing it.
                    this.k7dd.ParameterCalculationCycle.SetValue(value);
                    // Unlike the enum setters, this one also notifies its own property on the
                    // direct path.
                    this.RaisePropertyChanged(nameof(this.ParameterCalculationCycleValue));
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        #endregion



        #region constructor
        /// <summary>
        /// The base constructor runs first and supplies projectService. A missing entry or a
        /// non-K7dd device leaves the cast null and makes the constructor throw.
        /// </summary>
        internal InitialSettingsK7DDViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            this.k7ddCommunicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            var k7dd = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K7dd;
            if (k7dd == null) throw new ArgumentNullException();

            this.k7dd = k7dd;

            this.communicationViewModel = new CommunicationViewModel(serviceContainer, k7dd);
        }
        #endregion

        /// <summary>
        /// Sets the device values to given values by the generator. 
        /// If any of setting, value is udpated; it will reset the settingsMatchToDevice to false.
        /// </summary>
        public override void SetDefaultValues()
        {
            // Returns true only if some setting changed. If nothing changed, both flags keep their
            // values.
            bool settingsUpdated = k7dd.SetDefaultValuesToInitialSettings();

            if (settingsUpdated)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            // Raised on both paths, without a property name.
            this.RaisePropertyChanged();
        }

        #region Read and Write Methods

        public override async void OnReadClicked()
        {
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          // The slave address must fit in a byte (0 to 255),
                                          // because it is cast before it is passed to the read
                                          // along with the address, the device and the cancel id.
                                          return await this.k7ddCommunicationService.ReadInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                         (byte)this.ModbusRtuSlave.SlaveAddress.Value,
                                                                                                         this.k7dd,
                                                                                                         cancelId);
                                      });
            // Any error clears both flags, so CanForward turns false, and the base handler is
            // skipped.
            if (response.IsAnyErrorOccured)
            {
                // Read open to write, because something in the settings are changed but
                // not cahnged in the device
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            // Runs only after an error-free read.
            base.OnReadClicked();
        }
        public override async void OnWriteClicked()
        {
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          // The same byte cast of the slave address applies to the
                                          // write, which sends the current k7dd values.
                                          return await this.k7ddCommunicationService.WriteInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                          (byte)this.ModbusRtuSlave.SlaveAddress.Value,
                                                                                                          this.k7dd,
                                                                                                          cancelId);
                                      });
            // A failed write leaves the page out of sync, just like a failed read.
            if (response.IsAnyErrorOccured)
            {
                // Read open to write, because something in the settings are changed but
                // not cahnged in the device
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            base.OnWriteClicked();
        }
        #endregion


        /// <summary>
        /// Opens ups the pup with the confirmation that initial settings 
        /// should erase all the measurement data.
        /// </summary>
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            SettingsChangeConfirmationViewModel viewModel = new(BasicSettingsPages.Initial);
            viewModel.ModelDevice = Models.K7DD;
            // The handler holds the captured name and value until the popup closes, and it is
            // attached before the popup is shown.
            viewModel.CloseRequested += (s, e) => this.OnConfirmationClosed(e, propertyName, value);
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }
        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // A null args or a non-Ok close drops the change.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                this.monitoringDeviceService.ModifyInitialSettings(this.MonitoringDevice,
                                                                   propertyName,
                                                                   value,
                                                                   this.machineAndDeviceId);
                this.settingsMatchToDevice = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
            }
             
            // Raised whether or not the user confirmed.
            this.RaisePropertyChanged();
        }
    }
}
