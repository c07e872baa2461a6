/*
 * Builds the settings screen for one machine-and-device pair. It looks up both by id in the
 * current project, picks the model-specific page object from the device's runtime type, and wraps
 * that object in a SettingsContentViewModel. Finished and UI-lock events from the content are
 * raised again from here, with this object as the sender.
 */
using System;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.KM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Settings.BasicSettings;
using System.Net.Sockets;

namespace DDTool.UI.Settings;

using Machine = Application.Machine.Machine;

internal class SettingsViewModel : PropertyChangeNotifier
{
    private readonly Machine machine;
    private readonly IMonitoringDevice monitoringDevice;

    /// <summary>
    /// Both names fall back to an empty string when the id is not found in the project.
    /// </summary>
    public string MachineName => machine?.Name ?? string.Empty;
    public string MonitoringDeviceName => monitoringDevice?.ModelName ?? string.Empty;
    public SettingsContentViewModel SettingsContentViewModel { get; }

    internal event EventHandler Finished;
    internal event EventHandler<bool> EnableUIControlChanged;

    internal SettingsViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId, bool isBasicSettings)
    {
        var projectService = serviceContainer.GetItem<IProjectService>();

        this.machine = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.Machine;
        this.monitoringDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)?.MonitoringDevice;

        ISettingPageByModel settingPage = null;
        Models model = default;
        // The runtime type of the device picks both the page object and the Models value passed on
        // to the content.
        if (this.monitoringDevice is Domain.MonitoringDevice.K6PM.K6pm)
        {
            settingPage = new K6pmSettingPage(this.monitoringDevice);
            model = Models.K6PM;
        }
        else if (this.monitoringDevice is Domain.MonitoringDevice.K7DD.K7dd)
        {
            settingPage = new K7ddSettingPage(this.monitoringDevice);
            model = Models.K7DD;
        }
        else if (this.monitoringDevice is Domain.MonitoringDevice.K6CM.K6cm)
        {
            settingPage = new K6cmSettingPage(this.monitoringDevice);
            model = Models.K6CM;
        }
        else if (this.monitoringDevice is Domain.MonitoringDevice.K7TM.K7tm)
        {
            settingPage = new K7tmSettingPage(this.monitoringDevice);
            model = Models.K7TM;
        }
        else if (this.monitoringDevice is Domain.MonitoringDevice.K7GE.K7ge)
        {
            settingPage = new K7geSettingPage(this.monitoringDevice);
            model = Models.K7GE;
        }
        else if (this.monitoringDevice is Domain.MonitoringDevice.KM.Km)
        {
            settingPage = new KmSettingPage(this.monitoringDevice);
            model = Models.KM;
        }

        // A null or unmatched device leaves settingPage null, so no content is built and
        // SettingsContentViewModel stays null.
        if(settingPage!= null)
        {
            this.SettingsContentViewModel = new(serviceContainer, settingPage, model, machineAndDeviceId, isBasicSettings);

            // Raised again with this object as sender, so subscribers only see the outer view
            // model.
            this.SettingsContentViewModel.Finished += (s, e) => this.Finished?.Invoke(this, EventArgs.Empty);
            this.SettingsContentViewModel.EnableUIControlChanged += (s, e) => this.EnableUIControlChanged?.Invoke(this, e);
        }
    }
}
