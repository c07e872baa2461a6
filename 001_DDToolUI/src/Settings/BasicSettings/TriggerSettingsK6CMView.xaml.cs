/*
 * Lets the user edit a K6CM device's trigger settings, restore defaults, and read or write them
 * over the network, while deciding whether the page may move on. The view model finds the K6cm in
 * the open project by id and binds each setting straight onto that object. Every setter first asks
 * the monitoring-device service whether the change needs confirmation. If it does, a popup opens
 * and the service applies the change only when the popup closes with Ok. Edits, defaults and
 * failed transfers clear the match-to-device flag, and a successful read or write sets it;
 * together with the device's own completion flag, it decides CanForward.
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
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Communication;
using DDTool.UI.Settings.BasicSettings.ModalPopup;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsK6CMView.xaml の相互作用ロジック
    /// </summary>
    public partial class TriggerSettingsK6CMView : System.Windows.Controls.UserControl
    {
        public TriggerSettingsK6CMView()
        {
            InitializeComponent();
        }
    }

    class TriggerSettingsK6CMViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        private readonly DDTool.UI.Common.PopupWindow.IModalPopupService modalPopupService;
        private readonly DDTool.Application.Project.IProjectService projectService;
        private readonly DDTool.Application.MonitoringDevices.IMonitoringDeviceService monitoringDeviceService;
        private readonly DDTool.Domain.Communication.IK6cmCommunicationService k6cmCommunicationService;

        private readonly System.Guid machineAndDeviceId;
        private readonly DDTool.Domain.MonitoringDevice.K6CM.K6cm k6cm;
        private readonly DDTool.UI.Communication.CommunicationViewModel communicationViewModel;

        #region フィールド

        /// <summary>
        /// True only after a read or write on this page finished without error. Every edit, default
        /// reset or failed transfer sets it back to false.
        /// </summary>
        private bool settingsMatchToDevice = false;

        #endregion

        internal TriggerSettingsK6CMViewModel(DDTool.Infrastructure.Utilities.SharedInstanceContainer serviceContainer, System.Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<DDTool.UI.Common.PopupWindow.IModalPopupService>();
            this.projectService = serviceContainer.GetItem<DDTool.Application.Project.IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<DDTool.Application.MonitoringDevices.IMonitoringDeviceService>();
            this.k6cmCommunicationService = serviceContainer.GetItem<DDTool.Domain.Communication.IK6cmCommunicationService>();

            this.machineAndDeviceId = machineAndDeviceId;
            // A missing entry and a device of another model both give null through ?. and as, so
            // the constructor throws and the page can't be built for anything but a K6cm.
            var k6cm = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId)?.MonitoringDevice as DDTool.Domain.MonitoringDevice.K6CM.K6cm;
            if (k6cm == null)
            {
                throw new ArgumentNullException();
            }
            this.k6cm = k6cm;
            // CurrentModel is taken once here; nothing in this class reads k6cm.Model again.
            CurrentModel = k6cm.Model;

            // The communication view model is bound to the same K6cm, and both read and write run
            // through its ShowCommunicatingWith.
            this.communicationViewModel = new DDTool.UI.Communication.CommunicationViewModel(serviceContainer, this.k6cm);
        }

        #region ISettingsPageViewModel実装

        /// <inheritdoc/>
        bool ISettingsPageViewModel.CanForward => CanForward;

        /// <inheritdoc/>
        void ISettingsPageViewModel.SetDefaultValues()
        {
            // The flags are cleared only when SetDefaultValuesToTriggerSettings reports true, so a
            // false result leaves CanForward as it was; the refresh of every binding runs either
            // way.
            if (this.k6cm.SetDefaultValuesToTriggerSettings() == true)
            {
                this.settingsMatchToDevice = false;
                this.MonitoringDevice.IsTriggerSettingsCompleted = false;
            }
            RaisePropertyChanged(null);
        }

        /// <inheritdoc/>
        async void ISettingsPageViewModel.OnReadClicked()
        {
            // ShowCommunicatingWith supplies a cancel id to the lambda, which passes it on
            // together with the device's IP address and the whole K6cm object.
            var result = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k6cmCommunicationService.ReadTriggerSettings(this.MonitoringDevice.IpAddress, this.k6cm, cancelId),
                null);
            // On any error both the local flag and the device's completion flag are cleared, so
            // CanForward turns false, and the method returns before the refresh.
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

            // Re-reading every binding after success shows whatever values the transfer left in
            // the K6cm, along with the new CanForward.
            RaisePropertyChanged(null);
        }

        /// <inheritdoc/>
        async void ISettingsPageViewModel.OnWriteClicked()
        {
            // Same flow as the read, with the whole K6cm handed to WriteTriggerSettings; success
            // marks the page as matching the device.
            var result = await this.communicationViewModel.ShowCommunicatingWith(
                async (cancelId) => await this.k6cmCommunicationService.WriteTriggerSettings(this.MonitoringDevice.IpAddress, this.k6cm, cancelId),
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
        /// Example: after a successful read this is true; editing any setting then clears
        /// settingsMatchToDevice, so the result falls back to whatever IsTriggerSettingsCompleted
        /// holds.
        /// </summary>
        private bool CanForward => this.settingsMatchToDevice || this.MonitoringDevice.IsTriggerSettingsCompleted;

        private DDTool.Domain.MonitoringDevice.IMonitoringDevice MonitoringDevice => this.k6cm;

        public K6cmModels CurrentModel { get; set; }

        public TriggerModeRange SelectedTriggerMode
        {
            get => k6cm.CurrentTriggerModeRange;
            set
            {
                // When confirmation is needed the value is not stored here; the popup's close
                // handler applies it later, and until then the getter still returns the old value.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentTriggerModeRange), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentTriggerModeRange), value);
                    return;
                }
                // A direct change goes straight onto the K6cm, and RaisePropertyChanged(null)
                // re-reads every binding, CanForward included.
                k6cm.CurrentTriggerModeRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// This and the next three selections follow the same confirm-or-apply pattern, each
        /// passing its own K6cm property name so the service can tell which setting is changing.
        /// </summary>
        public MovingAverageTimesRange SelectedMovingAverageTimesRange
        {
            get => k6cm.CurrentMovingAverageTimesRange;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentMovingAverageTimesRange), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentMovingAverageTimesRange), value);
                    return;
                }
                k6cm.CurrentMovingAverageTimesRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(null);
            }
        }

        public DegradationLevel1MovingAverageTimes SelectedDegradationLevel1MovingAverageTimes
        {
            get => k6cm.CurrentDegradationLevel1MovingAverageTimes;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentDegradationLevel1MovingAverageTimes), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentDegradationLevel1MovingAverageTimes), value);
                    return;
                }
                k6cm.CurrentDegradationLevel1MovingAverageTimes = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(null);
            }
        }

        public DegradationLevel2MovingAverageTimes SelectedDegradationLevel2MovingAverageTimes
        {
            get => k6cm.CurrentDegradationLevel2MovingAverageTimes;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentDegradationLevel2MovingAverageTimes), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentDegradationLevel2MovingAverageTimes), value);
                    return;
                }
                k6cm.CurrentDegradationLevel2MovingAverageTimes = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(null);
            }
        }

        public TriggerTypeRange SelectedTriggerTypeRange
        {
            get => k6cm.CurrentTriggerTypeRange;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.CurrentTriggerTypeRange), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.CurrentTriggerTypeRange), value);
                    return;
                }
                k6cm.CurrentTriggerTypeRange = value;
                settingsMatchToDevice = false;
                RaisePropertyChanged(null);
            }
        }

        public QuantityParameter DelayCount => k6cm.DelayCount;

        public double DelayCountValue
        {
            // The stored value is a decimal and the binding works in double, so reads convert
            // decimal to double and writes hand the double to SetValue.
            get => (double)k6cm.DelayCount.ValueAsDecimal;
            set
            {
                // The same double passes to the check here and, if the popup is confirmed, to
                // ModifyTriggerSettings.
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.DelayCount), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.DelayCount), value);
                    return;
                }
                k6cm.DelayCount.SetValue(value);
                // Unlike the selections, a direct numeric change refreshes only this property and
                // CanForward. Example: entering 3 calls DelayCount.SetValue(3.0), clears
                // settingsMatchToDevice and re-reads just DelayCountValue and CanForward.
                RaisePropertyChanged();
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public QuantityParameter TriggerLevel => k6cm.TriggerLevel;

        public double TriggerLevelValue
        {
            get => (double)k6cm.TriggerLevel.ValueAsDecimal;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.TriggerLevel), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.TriggerLevel), value);
                    return;
                }
                k6cm.TriggerLevel.SetValue(value);
                RaisePropertyChanged();
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// The page calls this value TimeCount, but it maps to K6cm.MeasureCount, and that is the
        /// name used for the check and the popup.
        /// </summary>
        public QuantityParameter TimeCount => k6cm.MeasureCount;

        public double TimeCountValue
        {
            get => (double)k6cm.MeasureCount.ValueAsDecimal;
            set
            {
                if (this.monitoringDeviceService.NeedTriggerSettingsChangeConfirmation<K6cm>(this.k6cm, nameof(K6cm.MeasureCount), value) == true)
                {
                    ShowSettingsConfirmation(nameof(K6cm.MeasureCount), value);
                    return;
                }
                k6cm.MeasureCount.SetValue(value);
                RaisePropertyChanged();
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// The pending property name and value are carried in the close handler's closure, so
        /// nothing about the pending change is stored on this view model.
        /// </summary>
        private void ShowSettingsConfirmation(string propertyName, object? value)
        {
            var viewModel = new DDTool.UI.Settings.BasicSettings.ModalPopup.SettingsChangeConfirmationViewModel(BasicSettingsPages.Trigger)
            {
                ModelDevice = DDTool.Domain.MonitoringDevice.Models.K6CM
            };
            viewModel.CloseRequested += (s, e) => OnConfirmationClosed(e, propertyName, value);
            // The pending change is applied only from the CloseRequested handler wired above.
            this.modalPopupService.ShowModalPopup(this, viewModel);
        }

        private void OnConfirmationClosed(DDTool.UI.Common.PopupWindow.PopupWindowCloseEvnetArgs? args, string propertyName, object? value)
        {
            // A null args or any close reason other than Ok discards the change.
            if (args?.CloseReason == DDTool.UI.Common.PopupWindow.CloseReasons.Ok)
            {
                // The service receives the K6cm property name captured in the setter, for example
                // nameof(K6cm.TriggerLevel), with the value the user entered.
                this.monitoringDeviceService.ModifyTriggerSettings<K6cm>(this.k6cm, propertyName, value);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }
            // This full refresh runs on both paths. After Ok it shows the applied values; after a
            // cancel it pulls the bound control back to the value the getter still returns.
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
            // Always completes with true, so this page never holds back progress at this step.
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
