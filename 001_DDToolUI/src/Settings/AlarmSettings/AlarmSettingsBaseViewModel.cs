/*
 * Base of the alarm settings pages of K6CM, K7GE and K7TM: the project service and the entry id
 * the page works on, and whether the shown values are known to match the device. Each page
 * supplies its device, its Forward rule and its Read, Write and Default buttons.
 */
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Settings.AlarmSettings
{
    internal abstract class AlarmSettingsBaseViewModel : PropertyChangeNotifier, ISettingsPageViewModel
    {
        protected readonly IProjectService projectService;
        protected readonly Guid machineAndDeviceId;

        /// <summary>True after a successful read or write, until a value is edited.</summary>
        protected bool settingsMatchToDevice;

        protected AlarmSettingsBaseViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            projectService = serviceContainer.GetItem<IProjectService>();
            this.machineAndDeviceId = machineAndDeviceId;
        }

        public abstract bool CanForward { get; }
        public abstract IMonitoringDevice MonitoringDevice { get; }

        public abstract void SetDefaultValues();
        public abstract void OnReadClicked();
        public abstract void OnWriteClicked();

        protected static void SetValueChange(QuantityParameter parameter, double value) => parameter.SetValue(value);

        public virtual void PostExecuteOnGoHome() { }
        public virtual void PostExecuteOnBack() { }
        public virtual Task<bool> PreExecuteOnProgress() => Task.FromResult(true);
        public virtual void PostExecuteOnProgress() { }
    }
}
