/*
 * Edits the initial settings of one K6pm device taken from the project, and tracks whether those
 * values still match the device. Every Selected* setter asks the monitoring-device service whether
 * the change needs confirmation. It either writes the value into the device model and clears
 * settingsMatchToDevice, or it opens a modal popup whose Ok close lets the service apply the
 * value. Read and write run through CommunicationViewModel with the K6PM communication service,
 * and any error in the response clears both settingsMatchToDevice and the device's
 * IsInitialSettingsCompleted. CanForward is the OR of those two flags.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using static DDTool.Domain.MonitoringDevice.Models;

namespace DDTool.UI.Settings.BasicSettings
{
    internal class InitialSettingsK6PMViewModel : InitialSettingsBaseViewModel
    {
        /// <summary>
        /// Performs the K6PM transfers; this class calls it only inside the lambdas given to
        /// communicationViewModel.
        /// </summary>
        private readonly IK6pmCommunicationService k6pmCommunicationService;
        /// <summary>
        /// Built in the constructor for this device and reused for every read and write.
        /// </summary>
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// The device object from the project, changed in place by the setters and default resets
        /// and passed whole to the read and write calls.
        /// </summary>
        private readonly K6pm k6pm;
        public override IMonitoringDevice MonitoringDevice => this.k6pm;
        
        /// <summary>
        /// An edit clears only settingsMatchToDevice. Example: a device already marked complete
        /// keeps CanForward true after an edit, until a failed transfer or a changing default reset
        /// clears IsInitialSettingsCompleted.
        /// </summary>
        public override bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsInitialSettingsCompleted;

        #region Setting Properties and other things
        
        /// <summary>
        /// The getter reads the device model directly. In the setter, the no-confirmation path
        /// stores the value, clears the match flag and notifies CanForward. The confirmation path
        /// stores nothing and passes the value to ShowSettingsConfirmation. The nameof string is
        /// how the service identifies the setting, so it must stay the K6pm member name.
        /// </summary>
        public TemperatureUnitRange SelectedTemperatureUnit
        {
            get => this.k6pm.CurrentTemperatureUnit;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.CurrentTemperatureUnit),
                                                                                       value))
                {
                    // The device value stays as it was; only OnConfirmationClosed can apply this
                    // value, and only after an Ok.
                    this.ShowSettingsConfirmation(nameof(this.k6pm.CurrentTemperatureUnit),
                                                  value);
                }
                else
                {
                    this.k6pm.CurrentTemperatureUnit = value;
                    // IsInitialSettingsCompleted is left as it is here.
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow as SelectedTemperatureUnit, keyed by
        /// CurrentArrivalPrediction.
        /// </summary>
        public PredictedArrivalTimeRange SelectedArrivalPrediction
        {
            get => this.k6pm.CurrentArrivalPrediction;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.CurrentArrivalPrediction),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6pm.CurrentArrivalPrediction),
                                                  value);
                }
                else
                {
                    this.k6pm.CurrentArrivalPrediction = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentAlarmLatch.
        /// </summary>
        public AlarmLatchRange SelectedAlarmLatch
        {
            get => this.k6pm.CurrentAlarmLatch;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.CurrentAlarmLatch),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6pm.CurrentAlarmLatch),
                                                  value);
                }
                else
                {
                    this.k6pm.CurrentAlarmLatch = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentTransistorOutput.
        /// </summary>
        public TransistorOutputTypeRange SelectedTransistorOutput
        {
            get => this.k6pm.CurrentTransistorOutput;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.CurrentTransistorOutput),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6pm.CurrentTransistorOutput),
                                                  value);
                }
                else
                {
                    this.k6pm.CurrentTransistorOutput = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }

        /// <summary>
        /// Same confirm-or-apply flow, keyed by CurrentUseRunningTime.
        /// </summary>
        public UseRunningTimeRange SelectedUseRunningTime
        {
            get => this.k6pm.CurrentUseRunningTime;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.CurrentUseRunningTime),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6pm.CurrentUseRunningTime), 
                                                  value);
                }
                else
                {
                    this.k6pm.CurrentUseRunningTime = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        
        /// <summary>
        /// Returns whether the TR3 output mode is enabled for the device.
        /// </summary>
        public bool ShowTr3OutputMode => this.k6pm.Tr3OutputModeEnabled();
        
        /// <summary>
        /// Changes the <see cref="SelectedTr3OutputMode"/> and notifies the settings mismatch.
        /// </summary>
        public Tr3OutputModes SelectedTr3OutputMode
        {
            // Keyed by the device member Tr3OutputMode. ShowTr3OutputMode is recomputed from
            // k6pm.Tr3OutputModeEnabled() on every read, with no value stored in this class.
            get => this.k6pm.Tr3OutputMode;
            set
            {
                if (this.monitoringDeviceService.NeedInitialSettingsChangeConfirmation(this.k6pm,
                                                                                       nameof(this.k6pm.Tr3OutputMode),
                                                                                       value))
                {
                    this.ShowSettingsConfirmation(nameof(this.k6pm.Tr3OutputMode),
                                                  value);
                }
                else
                {
                    // Same direct path as the other settings: assign, clear the match flag, notify
                    // CanForward.
                    this.k6pm.Tr3OutputMode = value;
                    this.settingsMatchToDevice = false;
                    this.RaisePropertyChanged(nameof(this.CanForward));
                }
            }
        }
        #endregion



        #region constructor
        /// <summary>
        /// The base constructor runs first and supplies projectService. A missing entry or a device
        /// that is not a K6pm leaves the cast null and makes the constructor throw.
        /// </summary>
        internal InitialSettingsK6PMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) 
            : base(serviceContainer, machineAndDeviceId)
        {
            this.k6pmCommunicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            var k6pm = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice as K6pm;
            if (k6pm == null) throw new ArgumentNullException();
            
            this.k6pm = k6pm;

            // Created for the same device instance this page edits.
            this.communicationViewModel = new CommunicationViewModel(serviceContainer, k6pm);
        }
        #endregion


        #region Read and Write Methods

        /// <summary>
        /// Opens to the window to show there're communicating and do the communication.
        /// Then takes the result and show it.
        /// </summary>
        public override async void OnReadClicked()
        {
            // The method is async void, so the click returns to the caller while the read runs.
            // The lambda forwards the cancel id from CommunicationViewModel, the device address
            // and the k6pm object to the K6PM read.
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          return await this.k6pmCommunicationService.ReadInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                         this.k6pm,
                                                                                                         cancelId);
                                      });

            // On error, both flags go false, CanForward turns false, and the base handler is not
            // called.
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
        /// <summary>
        /// Opens to the window to show there're communicating and do the communication.
        /// Then takes the result and show it.
        /// </summary>
        public override async void OnWriteClicked()
        {
            // Mirrors the read, but sends the current k6pm values with WriteInitialSettings.
            var response = await this.communicationViewModel.ShowCommunicatingWith(
                                      async (cancelId) =>
                                      {
                                          return await this.k6pmCommunicationService.WriteInitialSettings(this.MonitoringDevice.IpAddress,
                                                                                                          this.k6pm,
                                                                                                          cancelId);
                                      });

            // A failed write leaves the page out of sync in the same way as a failed read.
            if (response.IsAnyErrorOccured)
            {
                // Read open to write, because something in the settings are changed but
                // not cahnged in the device
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
                return;
            }

            // Runs only after an error-free write.
            base.OnWriteClicked();
        }

        #endregion


        /// <summary>
        /// Sets the device values to given values by the generator. 
        /// If any of setting, value is udpated; it will reset the settingsMatchToDevice to false.
        /// </summary>
        public override void SetDefaultValues()
        {
            // Returns true only when at least one setting changed. When all settings were already
            // at their defaults, both flags are kept, so CanForward does not change.
            bool settingsUpdated = k6pm.SetDefaultValuesToInitialSettings();

            if (settingsUpdated)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsInitialSettingsCompleted = false;
            }
            // Raised on both paths, without a property name.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// Opens ups the pup with the confirmation that initial settings 
        /// should erase all the measurement data.
        /// </summary>
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            SettingsChangeConfirmationViewModel viewModel = new(BasicSettingsPages.Initial);
            // The popup is given the initial-settings page kind and the K6PM model.
            viewModel.ModelDevice = Models.K6PM;
            // The lambda keeps propertyName and value alive until the popup closes. It is
            // subscribed before the popup is shown.
            viewModel.CloseRequested += (s, e) => this.OnConfirmationClosed(e, propertyName, value);
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }
        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // A null args or any non-Ok close drops the pending change.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // The service applies the value by the captured property name.
                this.monitoringDeviceService.ModifyInitialSettings(this.MonitoringDevice,
                                                                   propertyName,
                                                                   value,
                                                                   this.machineAndDeviceId);
                this.settingsMatchToDevice = false;
                this.RaisePropertyChanged(nameof(this.CanForward));
            }
             
            // Raised whether or not the change was confirmed.
            this.RaisePropertyChanged();
        }
    }
}
