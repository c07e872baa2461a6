/*
 * Lets the user edit a K7GE device's trigger settings, restore defaults, and read or write them
 * over the network, addressing the device by IP address and Modbus RTU slave address. The view
 * model binds two selections and two whole-number times straight onto the K7ge from the open
 * project. Each setter asks the monitoring-device service whether the change needs confirmation;
 * if it does, the change waits for a popup whose Ok applies it through the service. The
 * whole-number times are checked and applied against their own QuantityParameter objects, while
 * the selections are checked and applied against the K7ge itself. A match-to-device flag and the
 * device's completion flag decide CanForward.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsK7GEView.xaml の相互作用ロジック
    /// </summary>
    public partial class TriggerSettingsK7GEView : System.Windows.Controls.UserControl
    {
        public TriggerSettingsK7GEView()
        {
            InitializeComponent();
        }
    }

    class TriggerSettingsK7GEViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly DDTool.UI.Common.PopupWindow.IModalPopupService modalPopupService;
        private readonly DDTool.Application.Project.IProjectService projectService;
        private readonly DDTool.Application.MonitoringDevices.IMonitoringDeviceService monitoringDeviceService;
        private readonly DDTool.Domain.Communication.IK7geCommunicationService k7geCommunicationService;

        private readonly System.Guid machineAndDeviceId;
        private readonly DDTool.Domain.MonitoringDevice.K7GE.K7ge k7ge;
        private readonly DDTool.UI.Communication.CommunicationViewModel communicationViewModel;

        #region フィールド

        /// <summary>
        /// Set only by an error-free read or write here; edits, defaults and failed transfers clear
        /// it.
        /// </summary>
        private bool settingsMatchToDevice = false;

        #endregion

        internal TriggerSettingsK7GEViewModel(DDTool.Infrastructure.Utilities.SharedInstanceContainer serviceContainer, System.Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<DDTool.UI.Common.PopupWindow.IModalPopupService>();
            this.projectService = serviceContainer.GetItem<DDTool.Application.Project.IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<DDTool.Application.MonitoringDevices.IMonitoringDeviceService>();
            this.k7geCommunicationService = serviceContainer.GetItem<DDTool.Domain.Communication.IK7geCommunicationService>();

            this.machineAndDeviceId = machineAndDeviceId;
            // Throws when the id finds no entry or the entry's device isn't a K7ge, since both
            // give null here.
            var k7ge = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as DDTool.Domain.MonitoringDevice.K7GE.K7ge;
            if (k7ge == null)
            {
                throw new ArgumentNullException();
            }
            this.k7ge = k7ge;

            // The communication view model is tied to the same K7ge and runs both transfers.
            this.communicationViewModel = new DDTool.UI.Communication.CommunicationViewModel(serviceContainer, k7ge);
        }

        #region ISettingsPageViewModel実装

        /// <inheritdoc/>
        bool ISettingsPageViewModel.CanForward => CanForward;

        /// <inheritdoc/>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            // The four properties named below are re-read after defaults, and CanForward too when
            // the flags are cleared. The flags are cleared only when SetDefaultValuesToTriggerSettings
            // reports true.
            if (this.k7ge.SetDefaultValuesToTriggerSettings() == true)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
            }
            RaisePropertyChanged(nameof(MotorStopWatingTimeValue));
            RaisePropertyChanged(nameof(TimeToWaitToStabilizeValue));
            RaisePropertyChanged(nameof(SelectedTriggerSignalReverse));
            RaisePropertyChanged(nameof(SelectedAverageProcessing));
        }

        /// <inheritdoc/>
        async void ISettingsPageViewModel.OnReadClicked()
        {
            // The slave address is cast to byte, and an unchecked cast keeps the low 8 bits, so
            // 247 stays 247 but 300 would become 44.
            var result = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k7geCommunicationService.ReadTriggerSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7ge, cancelId),
                null);
            // Any error clears both flags and returns before the refresh, so CanForward turns
            // false.
            if (result.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }
            else
            {
                this.settingsMatchToDevice = true;
            }

            // After success every binding is re-read, so the values left in the K7ge and the new
            // CanForward show.
            RaisePropertyChanged(null);
        }

        /// <inheritdoc/>
        async void ISettingsPageViewModel.OnWriteClicked()
        {
            // Writes the whole K7ge with the same IP and slave address as the read; success marks
            // the page as matching the device.
            var result = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k7geCommunicationService.WriteTriggerSettings(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.k7ge, cancelId),
                null);
            if (result.IsAnyErrorOccured)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
                return;
            }
            else
            {
                this.settingsMatchToDevice = true;
            }

            RaisePropertyChanged(null);
        }

        #endregion

        /// <summary>
        /// Example: a successful write makes this true; a later edit clears settingsMatchToDevice,
        /// and the result then equals IsTriggerSettingsCompleted.
        /// </summary>
        private bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsTriggerSettingsCompleted;

        private DDTool.Domain.MonitoringDevice.IMonitoringDevice MonitoringDevice => this.k7ge;

        /// <summary>
        /// The same K7ge, seen as a Modbus RTU slave, supplies the slave address for both
        /// transfers.
        /// </summary>
        private DDTool.Domain.MonitoringDevice.IModbusRtuSlave ModbusRtuSlave => this.k7ge;

        public TriggerSignalReverse SelectedTriggerSignalReverse
        {
            get => this.k7ge.TriggerSignalReverse;
            set
            {
                // A change needing confirmation is not stored here; the popup's Ok path applies it
                // with K7ge as the target type.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7ge>(this.k7ge, nameof(K7ge.TriggerSignalReverse), value) == true)
                {
                    ShowSettingsConfirmation<K7ge>(nameof(K7ge.TriggerSignalReverse), value);
                    return;
                }
                k7ge.TriggerSignalReverse = value;
                settingsMatchToDevice = false;
                // A direct change raises only CanForward, not this property or a full refresh.
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public AverageProcessing SelectedAverageProcessing
        {
            get => this.k7ge.AverageProcessing;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K7ge>(this.k7ge, nameof(K7ge.AverageProcessing), value) == true)
                {
                    ShowSettingsConfirmation<K7ge>(nameof(K7ge.AverageProcessing), value);
                    return;
                }
                k7ge.AverageProcessing = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter MotorStopWatingTime => this.k7ge.MotorStopWatingTime;

        public int MotorStopWatingTimeValue
        {
            // The binding works in int, so the stored Value is cast to int on each read.
            get => (int)this.k7ge.MotorStopWatingTime.Value;
            set
            {
                var quantityParameter = this.k7ge.MotorStopWatingTime;
                // This check targets the QuantityParameter instance rather than a K7ge property.
                // The service receives the K7ge, the name of the parameter's Value property, the
                // new int and the parameter object.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject<QuantityParameter>(this.k7ge, nameof(QuantityParameter.Value), value, quantityParameter) == true)
                {
                    // For the deferred apply, the name of the SetValue method and typeof(int) also
                    // travel with the popup, so ModifyTriggerSettingsObject can set the value on
                    // this parameter object.
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, quantityParameter, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }
                quantityParameter.SetValue(value);
                settingsMatchToDevice = false;
                // Only this property and CanForward are raised; other bindings are not re-read on
                // a direct change.
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter TimeToWaitToStabilize => this.k7ge.TimeToWaitToStabilize;

        /// <summary>
        /// Works like MotorStopWatingTimeValue, against the TimeToWaitToStabilize parameter.
        /// </summary>
        public int TimeToWaitToStabilizeValue
        {
            get => (int)this.k7ge.TimeToWaitToStabilize.Value;
            set
            {
                var quantityParameter = this.k7ge.TimeToWaitToStabilize;
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmationObject<QuantityParameter>(this.k7ge, nameof(QuantityParameter.Value), value, quantityParameter) == true)
                {
                    ShowSettingsConfirmation<QuantityParameter>(nameof(QuantityParameter.Value), value, quantityParameter, nameof(QuantityParameter.SetValue), typeof(int));
                    return;
                }
                quantityParameter.SetValue(value);
                settingsMatchToDevice = false;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Captures in the close handler's closure everything needed to apply the change later. For
        /// settings that live directly on K7ge, obj, setMethodName and valueType stay null.
        /// </summary>
        private void ShowSettingsConfirmation<T>(string propertyName, object? value, object? obj = null, string? setMethodName = null, System.Type? valueType = null)
        {
            var viewModel = new DDTool.UI.Settings.BasicSettings.ModalPopup.SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger)
            {
                ModelDevice = DDTool.Domain.MonitoringDevice.Models.K7GE
            };
            viewModel.CloseRequested += (s, e) => OnConfirmationClosed<T>(e, propertyName, value, obj, setMethodName, valueType);
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        /// <summary>
        /// With Ok, obj decides the route: null sends the name and value to ModifyTriggerSettings
        /// against the K7ge, and otherwise ModifyTriggerSettingsObject also gets the parameter
        /// object, setter name and value type. Example: confirming 5 for MotorStopWatingTimeValue
        /// calls ModifyTriggerSettingsObject&lt;QuantityParameter&gt; with "Value", 5, that
        /// parameter, "SetValue" and typeof(int).
        /// </summary>
        public void OnConfirmationClosed<T>(DDTool.UI.Common.PopupWindow.PopupWindowCloseEvnetArgs? args, string propertyName, object? value, object? obj, string? setMethodName, System.Type? valueType)
        {
            // Null args or any other close reason leaves the settings untouched.
            if (args?.CloseReason == DDTool.UI.Common.PopupWindow.CloseReasons.Ok)
            {
                if(obj == null)
                {
                    this.monitoringDeviceService.ModifyTriggerSettings<T>(this.k7ge, propertyName, value);
                }
                else
                {
                    this.monitoringDeviceService.ModifyTriggerSettingsObject<T>(this.k7ge, propertyName, value, obj, setMethodName, valueType);
                }
                
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
            // The full refresh runs either way, so after a cancel the bound control returns to the
            // value the getter still reads.
            RaisePropertyChanged(null);
        }

        #region ISettingsPageViewModel              Interfaceから継承したメンバ

        /// <inheritdoc/>
        public void PostExecuteOnGoHome()
        {

        }

        /// <inheritdoc/>
        public void PostExecuteOnBack()
        {

        }

        /// <inheritdoc/>
        public Task<bool> PreExecuteOnProgress()
        {
            // Always completes with true, so this page never holds back progress.
            return Task.Run(() =>
            {
                return true;
            });
        }

        /// <inheritdoc/>
        public void PostExecuteOnProgress()
        {
        }

        #endregion
    }
}
