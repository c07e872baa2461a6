/*
 * Popup view model for switching a device's security function. It hands all reading, writing and
 * default-setting to a SecuritySettingsService built for the device's IP address. The
 * enabled/disabled property passes straight through to the service. Each Updated event from the
 * service raises a property change so the view reads the property again.
 */
using DDTool.Application.Project;
using DDTool.Application.Settings.SecuritySettings;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;

namespace DDTool.UI.Settings.SecuritySettings;

internal class SecuritySettingsViewModel : PopupViewModelBase
{
    private ISecuritySettingsService securitySettingsService;

    public SecurityFunctionEnabledDisabled SecurityFunctionEnabledDisabled
    {
        get => this.securitySettingsService.SecurityFunctionEnabledDisabled;
        set => this.securitySettingsService.SecurityFunctionEnabledDisabled = value;
    }

    private DelegateCommand setDefaultValueCommand;
    public DelegateCommand SetDefaultValueCommand
        => this.setDefaultValueCommand ??= new(this.securitySettingsService.DefaultValuesSet.Execute, this.CanExexute);

    private DelegateCommand readCommand;
    public DelegateCommand ReadCommand
        => this.readCommand ??= new(this.securitySettingsService.SettingsRead.Execute, this.CanExexute);

    private DelegateCommand writeCommand;
    public DelegateCommand WriteCommand
        => this.writeCommand ??= new(this.securitySettingsService.SettingsWrite.Execute, this.CanExexute);

    private DelegateCommand closeCommand;
    public DelegateCommand CloseCommand
        => this.closeCommand ??= new(this.RaiseCloseRequest, () => true);

    internal event EventHandler RequestToShowAgain;

    internal SecuritySettingsViewModel(SharedInstanceContainer serviceContainer, PasswordProtectableDevice device)
    {
        CommunicationServiceContainer communicationServiceContainer = serviceContainer.GetItem<CommunicationServiceContainer>();
        IUserInteractionService userInteractionService = serviceContainer.GetItem<IUserInteractionService>();

        // The device must also be an IMonitoringDevice, because its IpAddress is needed below;
        // otherwise an ArgumentException is thrown.
        if (device is not IMonitoringDevice monitoringDevice)
        {
            throw new ArgumentException();
        }

        // Given to the service as its callback for setting errors, and turned into the
        // RequestToShowAgain event.
        Action executeWhenSettingError = () => this.RequestToShowAgain?.Invoke(this, new EventArgs());

        this.securitySettingsService = new SecuritySettingsService(communicationServiceContainer, userInteractionService, monitoringDevice.IpAddress, device, executeWhenSettingError);
        this.securitySettingsService.Updated += (s, e) => this.RaisePropertyChanged();
    }

    /// <summary>
    /// Read, Write and Default are all enabled only when both reading and writing can run. For
    /// example, if reading is possible but writing is not, even Read is disabled.
    /// </summary>
    private bool CanExexute() => this.securitySettingsService.SettingsRead.CanExecute() && this.securitySettingsService.SettingsWrite.CanExecute();
}
