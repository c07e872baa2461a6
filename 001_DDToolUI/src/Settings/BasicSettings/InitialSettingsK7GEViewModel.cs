/*
 * Edits four initial settings of a K7ge device held in the project, and reads or writes them over
 * the network. Each property setter first asks monitoringDeviceService whether the change needs
 * confirmation. If it does, the value is held by a modal popup and is applied only when that popup
 * closes with Ok. settingsMatchToDevice tracks whether the model equals what was last read or
 * written. Edits clear it, a successful transfer sets it, and a failed transfer clears it along
 * with the device's completion flag. CanForward combines both flags.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    //// =====================================================================================
    //// ViewModel of <see cref="InitialSettingsK7GEView"/>
    //// =====================================================================================
    internal class InitialSettingsK7GEViewModel : InitialSettingsBaseViewModel
    {
        // ■Fields
        private readonly IK7geCommunicationService k7geCommunicationService;
        /// <summary>
        /// The project's own device object, found in the constructor, so every setter changes
        /// project data right away, before anything is written to the device.
        /// </summary>
        private readonly K7ge k7ge;
        private readonly CommunicationViewModel communicationViewModel;
        /// <summary>
        /// Starts false and becomes true only after a read or write reports no error.
        /// </summary>
        private bool settingsMatchToDevice;


        public override IMonitoringDevice MonitoringDevice => k7ge;

        /// <summary>
        /// Example: right after an edit, settingsMatchToDevice is false, so moving forward is
        /// allowed only if the device was already marked as completed.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsInitialSettingsCompleted;
        /// <summary>
        /// The same k7ge object seen as a Modbus RTU slave, used only to get the slave address for
        /// transfers.
        /// </summary>
        private IModbusRtuSlave ModbusRtuSlave => k7ge;


        public SettingChangeProtection SelectedSettingChangeProtection
        {
            get => k7ge.SettingChangeProtection;
            set
            {
                // When confirmation is needed, the model is left unchanged here and the pending
                // value is passed to the popup.
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7ge>(k7ge, nameof(K7ge.SettingChangeProtection), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.SettingChangeProtection), value);
                    return;
                }

                k7ge.SettingChangeProtection = value;
                // The model may now differ from the device, so CanForward must be raised again.
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public AlarmPolarity SelectedAlarmPolarity
        {
            get => k7ge.AlarmPolarity;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7ge>(k7ge, nameof(K7ge.AlarmPolarity), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.AlarmPolarity), value);
                    return;
                }

                k7ge.AlarmPolarity = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public DrivingTotalUse SelectedDrivingTotalUse
        {
            get => k7ge.DrivingTotalUse;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7ge>(k7ge, nameof(K7ge.DrivingTotalUse), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.DrivingTotalUse), value);
                    return;
                }

                k7ge.DrivingTotalUse = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public MaximumCH SelectedMaximumCH
        {
            get => k7ge.MaximumCH;
            set
            {
                if (monitoringDeviceService.NeedInitialSettingsChangeConfirmation<K7ge>(k7ge, nameof(K7ge.MaximumCH), value))
                {
                    ShowSettingsConfirmation(nameof(K7ge.MaximumCH), value);
                    return;
                }

                k7ge.MaximumCH = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }


        // ==========================================================================================
        // ◆ Constructors
        // ==========================================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        internal InitialSettingsK7GEViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
            : base(serviceContainer, machineAndDeviceId)
        {
            // -----------------------------------------------------------------
            // 初期化
            // -----------------------------------------------------------------
            if (projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice is K7ge k7ge)
            {
                this.k7ge = k7ge;
            }
            else
            {
                // Thrown when the id matches no entry or its device is not a K7ge.
                throw new ArgumentNullException();
            }

            // Shared by read and write, and it shows progress while a transfer runs.
            communicationViewModel = new CommunicationViewModel(serviceContainer, k7ge);
            k7geCommunicationService = serviceContainer.GetItem<IK7geCommunicationService>();
        }


        public override void SetDefaultValues()
        {
            // 初期値設定
            if (k7ge.SetDefaultValuesToInitialSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
            }

            RaisePropertyChanged();
        }


        public override async void OnReadClicked()
        {
            var result = await communicationViewModel.ShowCommunicatingWith(async cancelId =>
            {
                // The slave address is narrowed to a byte, and the read fills k7ge in place.
                return await k7geCommunicationService.ReadInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId);
            });

            // On failure both flags become false, so CanForward evaluates to false.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // The values just read are now in the model, so it matches the device.
            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }

        public override async void OnWriteClicked()
        {
            var result = await communicationViewModel.ShowCommunicatingWith(async cancelId =>
            {
                // Sends the current k7ge values, including any edits that were confirmed.
                return await k7geCommunicationService.WriteInitialSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, k7ge, cancelId);
            });

            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsInitialSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            // What was written now equals the model.
            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }



        //// ####################################################
        //// check box等 ModalPopupを使用するUI用のevent handler
        //// ####################################################
        private void ShowSettingsConfirmation(string propertyName, object value)
        {
            // The popup is tied to the Initial page and to the K7GE model.
            var vm = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);
            vm.ModelDevice = Domain.MonitoringDevice.Models.K7GE;
            // 確認画面の表示
            vm.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            // The close handler keeps propertyName and value, so only this one pending change can
            // be applied.
            modalPopupService.ShowModalPopup(this, vm);
        }


        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // args may be null. A null args or any close reason other than Ok drops the pending
            // value.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                // The change goes through the service together with machineAndDeviceId, not
                // through the property setter, so confirmation is not asked for a second time.
                monitoringDeviceService.ModifyInitialSettings(k7ge, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }

            // Raised whether or not the change was accepted.
            RaisePropertyChanged();
        }
    }
}
