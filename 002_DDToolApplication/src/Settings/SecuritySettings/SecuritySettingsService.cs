/*
 * Drives the security settings screen for one password-protectable device: it reads and writes
 * whether the security function is enabled and restores the Disable default locally. All three
 * commands are gated by isCommunicating, which read and write set; it is cleared in the read's
 * finally block or when the secure service raises WriteProcessFinished. After each such end the
 * shown value is reloaded from the device object and Updated is raised, so the screen follows the
 * device rather than the edit. The constructor accepts Km devices and throws for any other type.
 */
using DDTool.Application.Common.Command;
using DDTool.Application.Communication;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.KM;
using System.Net;

namespace DDTool.Application.Settings.SecuritySettings;

public class SecuritySettingsService : ISecuritySettingsService
{
    private readonly IPAddress ipAddress;
    private readonly byte unitId;
    private readonly PasswordProtectableDevice device;
    private readonly System.Action okActionAfterFinalNotificationOfComunication;
    private bool isCommunicating;
    private readonly IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService;
    private readonly IUserInteractionService userInteractionService;
    private readonly IKmCommunicationService kmCommunicationService;
    private readonly SecureCommunicationService secureCommunicationService;
    /// <summary>
    /// Edited value; SettingsWrite sends it, and it is overwritten from the device after every read
    /// or write.
    /// </summary>
    private SecurityFunctionEnabledDisabled securityFunctionEnabledDisabled;

    public event EventHandler? Updated;

    public SecurityFunctionEnabledDisabled SecurityFunctionEnabledDisabled
    {
        get
        {
            return securityFunctionEnabledDisabled;
        }
        set
        {
            // The setter raises no Updated; ExecuteDefaultValuesSet raises it itself.
            securityFunctionEnabledDisabled = value;
        }
    }

    public ApplicationServiceCommand SettingsRead { get; }
    public ApplicationServiceCommand SettingsWrite { get; }
    public ApplicationServiceCommand DefaultValuesSet { get; }

    public SecuritySettingsService(CommunicationServiceContainer communicationServices, IUserInteractionService userInteractionService, IPAddress ipAddress, PasswordProtectableDevice device, Action okActionAfterFinalNotificationOfComunication)
    {
        this.ipAddress = ipAddress;
        this.unitId = device.UnitIdForSecuritySettings;
        this.device = device;
        this.okActionAfterFinalNotificationOfComunication = okActionAfterFinalNotificationOfComunication;
        this.userInteractionService = userInteractionService;

        kmCommunicationService = communicationServices.GetItem<IKmCommunicationService>();
        // Km is the one supported type; any other device throws InvalidOperationException.
        if (device is Km) passwordProtectableDeviceCommunicationService = kmCommunicationService;
        else throw new InvalidOperationException();

        secureCommunicationService = new(this.userInteractionService);
        secureCommunicationService.WriteProcessFinished += OnSecureCommunicationServiceWriteProcessFinished;

        InitializeSettingsValue(device);

        SettingsRead = new ApplicationServiceCommand(ExecuteSettingsRead, CanCommunicate);
        SettingsWrite = new(ExecuteSettingsWrite, CanCommunicate);
        DefaultValuesSet = new(ExecuteDefaultValuesSet, CanCommunicate);
    }

    /// <summary>
    /// Security settings apply to password-protectable devices.
    /// </summary>
    public static bool IsSettingTarget(IMonitoringDevice device)
    {
        return device is PasswordProtectableDevice;
    }

    /// <summary>
    /// They are available once the device's communication settings are marked complete.
    /// </summary>
    public static bool CanExecuteSettings(IMonitoringDevice device)
    {
        return device.IsCommunicationSettingsCompleted;
    }

    private void OnSecureCommunicationServiceWriteProcessFinished(object? sender, WriteProcessResults e)
    {
        // Resets busy and drops unsaved edits by reloading the device's value, whatever the
        // result.
        isCommunicating = false;
        InitializeSettingsValue(device);
        Updated?.Invoke(this, EventArgs.Empty);
    }

    private void InitializeSettingsValue(PasswordProtectableDevice device)
    {
        securityFunctionEnabledDisabled = device.SecurityFunctionEnabledDisabled;
    }

    private async void ExecuteSettingsRead()
    {
        isCommunicating = true;

        // The finally block clears busy and reloads the value even if the read throws.
        try
        {
            Guid cancelId = Guid.NewGuid();
            // The read result is not inspected here; the value shown afterwards comes from the
            // device object.
            await secureCommunicationService.ExecuteCommunicationWithUserInteraction
            (
                passwordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabled(ipAddress, unitId, device, cancelId),
                () => passwordProtectableDeviceCommunicationService.Cancel(cancelId),
                true,
                okActionAfterFinalNotificationOfComunication
            );
        }
        finally
        {
            isCommunicating = false;
            InitializeSettingsValue(device);
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }

    private bool CanCommunicate()
    {
        return isCommunicating is false;
    }

    private void ExecuteSettingsWrite()
    {
        Func<Guid, Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen;

        if (device is Km)
        {
            // Km devices get a real software-reset call, given the Guid the secure service passes
            // in.
            softwareResetMethodWithoutConnectionOpen = async (Guid id) => await kmCommunicationService.OrderToSoftwareResetWithoutConnectionOpen(ipAddress, id);
        }
        else
        {
            //本当は無条件でデフォルトを返す関数を作るのが美しいが、機能の追加のたびにこの辺を変更しなければならないので、動的に捨てられる議奥を渡して済ます。
            softwareResetMethodWithoutConnectionOpen = (Guid id) => Task.Run(() => new CommunicationResults(false, false, false, false));
        }

        Guid cancelId = Guid.NewGuid();
        // Set just before the write starts; it is cleared when WriteProcessFinished fires.
        isCommunicating = true;
        // Writes the currently edited value at the unit id taken from the device in the
        // constructor.
        secureCommunicationService.ChangeSecurityFunctionEnabledDisabled(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, (id) => softwareResetMethodWithoutConnectionOpen(id), SecurityFunctionEnabledDisabled, cancelId, () => passwordProtectableDeviceCommunicationService.Cancel(cancelId), true, okActionAfterFinalNotificationOfComunication, true);
    }

    private void ExecuteDefaultValuesSet()
    {
        // Changes only the local value; nothing reaches the device until SettingsWrite.
        SecurityFunctionEnabledDisabled = SecurityFunctionEnabledDisabled.Disable;
        Updated?.Invoke(this, EventArgs.Empty);
    }
}
