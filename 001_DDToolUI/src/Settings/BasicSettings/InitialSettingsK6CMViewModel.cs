/*
 * Binds the K6CM initial-settings page to one K6cm device from the project and tracks whether the
 * on-screen settings still match that device. Each Selected* setter first asks the
 * monitoring-device service whether the change needs confirmation. If it does not, the setter
 * writes the value straight into the device model. If it does, a modal popup opens, and the value
 * is applied through the service only when the user closes the popup with Ok. Read and write run
 * through CommunicationViewModel, which wraps the K6CM communication service call and returns a
 * response; any error clears both the match flag and the device's completed flag. CanForward is
 * true while either flag is set.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using static DDTool.Domain.MonitoringDevice.Models;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK6CMViewModel : InitialSettingsBaseViewModel
    {
        /// <summary>
        /// Service that performs the actual K6CM reads and writes; this class calls it only inside
        /// the lambdas handed to communicationViewModel.
        /// </summary>
        private readonly IK6cmCommunicationService k6cmCommunicationService;
        /// <summary>
        /// Created in the constructor for this one device; every read and write goes through it,
        /// and it hands back the response that decides the flags.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// Reference to the device object fetched from the project. Setters and default resets
        /// change it in place, and it is passed whole to the read and write calls.
        /// </summary>
        private readonly K6cm k6cm;
        public override IMonitoringDevice MonitoringDevice => this.k6cm;

        /// <summary>
        /// Example: after an edit that needs no confirmation, settingsMatchToDevice becomes false.
        /// If IsInitialSettingsCompleted is still true from earlier, CanForward stays true. In this
        /// class, only a failed read or write, or a default reset that changes something, clears
        /// that second flag.
        /// </summary>
        public override bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsInitialSettingsCompleted;

        /// <summary>
        /// Copied from the device once in the constructor; nothing in this class refreshes it after
        /// a read or writes it back to the device.
        /// </summary>
        public K6cmModels CurrentModel { get; set; }

        #region things for the settings

        /// <summary>
        /// The getter reads straight from the device model. The setter branches on the service's
        /// answer: either it assigns the value directly, or it sends the value to
        /// ShowSettingsConfirmation to be applied later. The nameof string must name the K6cm
        /// member, because the service identifies the setting by that name on both paths.
        /// </summary>
        public AlarmLatchRange SelectedAlarmLatch
        {
            get => this.k6cm.CurrentAlarmLatch;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentAlarmLatch),
                                                                                       value))
                {
                    // Nothing is assigned on this path; the device keeps its old value unless
                    // OnConfirmationClosed applies the new one after an Ok.
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentAlarmLatch),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentAlarmLatch = value;
                    // Only the match flag is cleared here, not IsInitialSettingsCompleted, so
                    // CanForward can remain true after this edit.
                    this.settingsMatchToDevice = false;
                    // CanForward is computed from the flags, so its binding must be told
                    // explicitly; no notification for SelectedAlarmLatch itself is raised on this
                    // path.
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow as SelectedAlarmLatch; the service sees this setting under
        /// the name CurrentOutputMethod.
        /// </summary>
        public TransistorOutputMethod SelectedOutputMethod
        {
            get => this.k6cm.CurrentOutputMethod;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentOutputMethod),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentOutputMethod),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentOutputMethod = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow; the service sees this setting as CurrentInputRange, and a
        /// confirmed change is applied under that name.
        /// </summary>
        public CurrentInputRanges SelectedCurrentInputRange
        {
            get => this.k6cm.CurrentInputRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentInputRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentInputRange),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentInputRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow; keyed by CurrentUseRunningTime, so renaming that K6cm member
        /// also changes the string the service receives.
        /// </summary>
        public UseRunningTimeRange SelectedUseRunningTime
        {
            get => this.k6cm.CurrentUseRunningTime;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentUseRunningTime),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentUseRunningTime),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentUseRunningTime = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentDisplayValueType.
        /// </summary>
        public DisplayValueType SelectedDisplayValueType
        {
            get => this.k6cm.CurrentDisplayValueType;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentDisplayValueType),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentDisplayValueType),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentDisplayValueType = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow. The key is CurrentTemperatureUnitRange, which differs from
        /// the property name used on the K6PM page.
        /// </summary>
        public TemperatureUnitRange SelectedTemperatureUnit
        {
            get => this.k6cm.CurrentTemperatureUnitRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentTemperatureUnitRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentTemperatureUnitRange),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentTemperatureUnitRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentCircuitTopologyRange.
        /// </summary>
        public CircuitTopologyRange SelectedCircuitTopology
        {
            get => this.k6cm.CurrentCircuitTopologyRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentCircuitTopologyRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentCircuitTopologyRange),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentCircuitTopologyRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentUsingInverterRange.
        /// </summary>
        public UsingInverterRange SelectedUsingInverter
        {
            get => this.k6cm.CurrentUsingInverterRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentUsingInverterRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentUsingInverterRange),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentUsingInverterRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentInverterSpecialMeasurementRange.
        /// </summary>
        public InverterSpecialMeasurementRange SelectedInverterSpecialMeasurement
        {
            get => this.k6cm.CurrentInverterSpecialMeasurementRange;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6cm,
                                                                                       nameof(this.k6cm.CurrentInverterSpecialMeasurementRange),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6cm.CurrentInverterSpecialMeasurementRange),
                                                  value);
                }
                else
                {
                    this.k6cm.CurrentInverterSpecialMeasurementRange = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        #endregion



        #region constructor
        /// <summary>
        /// Runs after the base constructor, which supplies projectService and the other services
        /// used here. The id must name an entry whose monitoring device is a K6cm. A missing entry
        /// or a device of another type both leave the cast null and make the constructor throw, so
        /// the page is never built around the wrong device.
        /// </summary>
        internal InitialSettingsK6CMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            this.k6cmCommunicationService = serviceContainer.GetItem<IK6cmCommunicationService>();
            // The ?. turns a missing entry into null instead of a NullReferenceException, so both
            // failure cases reach the same check.
            var k6cm = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6cm;
            if (k6cm == null) throw new ArgumentNullException();

            this.k6cm = k6cm;
            this.CurrentModel = this.k6cm.Model;

            // Created with the same device instance this page edits.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, k6cm);
        }
        #endregion

        #region Read and Write Methods

        /// <summary>
        /// Opens to the window to show there're communicating and do the communication.
        /// Then takes the result and show it.
        /// </summary>
        public override async void OnReadClicked()
        {
            // This is async void, so the caller resumes at the first await that does not finish at
            // once, and the rest runs after the transfer. The lambda receives a cancel id from
            // CommunicationViewModel and passes it on, together with the device address and the
            // k6cm object, to the read call.
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          return await this.k6cmCommunicationService.ReadInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                         this.k6cm,
                                                                                                         cancelId);
                                      });

            // Any error forces the page out of the in-sync state. Both flags go false, so
            // CanForward turns false, and base.OnReadClicked is skipped.
            if (response.IsAnyErrorOccured)
            {
                // Read open to write, because something in the settings are changed but
                // not cahnged in the device
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            // Reached only when the response reports no error; whatever the base class does after
            // a read happens only on this path.
            base.OnReadClicked();
        }
        /// <summary>
        /// Opens to the window to show there're communicating and do the communication.
        /// Then takes the result and show it.
        /// </summary>
        public override async void OnWriteClicked()
        {
            // Same flow as the read, but WriteInitialSettings is handed the in-memory values of
            // k6cm to send to the device.
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          return await this.k6cmCommunicationService.WriteInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                          this.k6cm,
                                                                                                          cancelId);
                                      });

            // A failed write clears both flags, just like a failed read, and skips the base call.
            if (response.IsAnyErrorOccured)
            {
                // Read open to write, because something in the settings are changed but
                // not cahnged in the device
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            // Reached only after an error-free write.
            base.OnWriteClicked();
        }

        #endregion


        /// <summary>
        /// Sets the device values to given values by the generator. 
        /// If any of setting, value is udpated; it will reset the settingsMatchToDevice to false.
        /// </summary>
        public override void SetDefaultValues()
        {
            // Returns true only if at least one setting actually changed. If every setting already
            // holds its default, both flags keep their values, so a page that is already in sync
            // can still move forward.
            bool settingsUpdated = k6cm.SetDefaultValuesToInitialSettings();

            if (settingsUpdated)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            // Raised on both paths, with no property name given, after the defaults are in place.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// Opens ups the pup with the confirmation that initial settings 
        /// should erase all the measurement data.
        /// </summary>
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            // The page kind and the model are the only inputs the popup gets from here, apart from
            // the close handler.
            SettingsChangeConfirmationViewModel viewModel = new(BasicSettingsPages.Initial);
            viewModel.ModelDevice = Models.K6CM;
            // The handler captures propertyName and value, holding the pending change until the
            // popup closes. It is attached before ShowModalPopup so no close is missed.
            viewModel.CloseRequested += (s, e) => this.OnConfirmationClosed(e, propertyName, value);
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }
        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // A null args or any close reason other than Ok leaves the device untouched, and the
            // pending change is dropped.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // On this path the service applies the captured value by property name; this class
                // does no direct assignment.
                this.monitoringDeviceService.ModifyInitialSettings(this.MonitoringDevice,
                                                                   propertyName,
                                                                   value,
                                                                   this.machineAndDeviceId);
                this.settingsMatchToDevice = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
            }
             
            // Raised whether or not the user confirmed, with no property name given.
            this.RaisePropertyChanged();
        }

    }
}
