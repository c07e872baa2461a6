/*
 * Base view model for initial-settings pages: it takes the popup, project and device services from
 * the shared container and routes each setting change through a confirmation popup before writing
 * it with ModifyInitialSettings. settingsMatchToDevice becomes true after a read or write and
 * false after a confirmed change, and each step raises change notifications so bindings refresh.
 * The navigation hooks do nothing, and PreExecuteOnProgress always completes with true.
 */
using DDTool.Application.MonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DDTool.UI.Settings.BasicSettings
{
    internal abstract class InitialSettingsBaseViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        public readonly IModalPopupService modalPopupService;
        public readonly IProjectService projectService;
        public readonly IMonitoringDeviceService monitoringDeviceService;
        public readonly Guid machineAndDeviceId;
        public bool settingsMatchToDevice = false;

        public abstract IMonitoringDevice MonitoringDevice { get; }

        public abstract bool CanForward { get; }
        bool ISettingsPageViewModel.CanForward => CanForward;

        protected InitialSettingsBaseViewModel(
            SharedInstanceContainer serviceContainer,
            Guid machineAndDeviceId)
        {
            this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.monitoringDeviceService = serviceContainer.GetItem<IMonitoringDeviceService>();
            this.machineAndDeviceId = machineAndDeviceId;
        }

        public virtual void SetDefaultValues()
        {
        }

        public virtual void OnReadClicked()
        {
            settingsMatchToDevice = true;
            // A null property name tells WPF bindings that every property changed, so all bound
            // values are read again.
            RaisePropertyChanged(null);
        }

        public virtual void OnWriteClicked()
        {
            settingsMatchToDevice = true;
            RaisePropertyChanged(null);
        }

        public void ShowSettingsConfirmation(string propertyName, object value)
        {
            var vm = new SettingsChangeConfirmationViewModel(BasicSettingsPages.Initial);

            // propertyName and value are captured here and written only if the popup closes with
            // Ok.
            vm.CloseRequested += (s, e) =>
            {
                OnConfirmationClosed(e, propertyName, value);
            };

            modalPopupService.ShowModalPopup(this, vm);
        }

        private void OnConfirmationClosed(PopupWindowCloseEvnetArgs args, string propertyName, object value)
        {
            // Ok writes the value, marks the settings as differing from the device and raises
            // CanForward; the null-name notification after it runs whatever the close reason.
            if (args?.CloseReason == CloseReasons.Ok)
            {
                this.monitoringDeviceService.ModifyInitialSettings(MonitoringDevice, propertyName, value, machineAndDeviceId);
                settingsMatchToDevice = false;
                RaisePropertyChanged(nameof(CanForward));
            }

            RaisePropertyChanged(null);
        }

        public void PostExecuteOnGoHome()
        {
        }

        public void PostExecuteOnBack()
        {
        }

        public Task<bool> PreExecuteOnProgress()
        {
            return Task.Run(() => true);
        }

        public void PostExecuteOnProgress()
        {
        }
    }
}
