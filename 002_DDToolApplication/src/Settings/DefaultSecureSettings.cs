/*
 * Base for settings flows that, before completion, read whether the device's security function is
 * enabled and, when it is not, offer to enable it. PreExecuteOnSettingsCompletion awaits the read,
 * asks the user, then starts the change. The callback answers and the write-finished event become
 * awaitable steps by polling instance flags every 200 ms. The Ask callbacks set the answer flags,
 * and the WriteProcessFinished handler sets preCompletionSucceeded and clears onPreCompletion, so
 * every call shares these flags.
 */
using DDTool.Application.Communication;
using DDTool.Application.SecureCommunication;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using System.Net;

namespace DDTool.Application.Settings;

public abstract class DefaultSecureSettings
{
    private readonly IUserInteractionService userInteractionService;
    private readonly SecureCommunicationService secureCommunicationService;
    private bool answeredByYes = false;
    private bool answeredByNo = false;
    private bool onPreCompletion = false;
    private bool preCompletionSucceeded = false;

    protected DefaultSecureSettings(IUserInteractionService userInteractionService)
    {
        this.userInteractionService = userInteractionService;
        secureCommunicationService = new(this.userInteractionService);
        secureCommunicationService.WriteProcessFinished += SecureCommunicationServiceWriteProcessFinished;
    }

    protected async Task<bool> PreExecuteOnSettingsCompletion
    (
        IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService,
        IPAddress ipAddress,
        PasswordProtectableDevice device,
        Func<Guid, Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen
    )
    {
        Guid cancelId = Guid.NewGuid();
        var securityResult = await secureCommunicationService.ExecuteCommunicationWithUserInteraction
        (
            passwordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabled(ipAddress, device.UnitIdForSecuritySettings, device, cancelId),
            () => passwordProtectableDeviceCommunicationService.Cancel(cancelId),
            false
        );

        // A read that errors or does not succeed returns false without asking anything.
        if (securityResult.IsAnyErrorOccured || !securityResult.IsSucceeded) return false;

        // Already enabled: notify and report success.
        if (device.SecurityFunctionEnabledDisabled == SecurityFunctionEnabledDisabled.Enable)
        {
            userInteractionService.Notify(Properties.Resources.Notification, Properties.Resources.MessageForSettingsCompletion, null);
            return true;
        }

        // Reset before asking, so an earlier answer cannot end the wait at once.
        answeredByYes = false;
        answeredByNo = false;
        userInteractionService.Ask(Properties.Resources.SecurityFunctionActivationRecommendation, Properties.Resources.Message_SecurityFunctionActivationRecommendation, () => answeredByYes = true, () => answeredByNo = true);
        await WaitForUserResponse();
        // Declining still returns true; only Yes goes on to enable the function.
        if (answeredByNo)
        {
            userInteractionService.Notify(Properties.Resources.Notification, Properties.Resources.MessageForSettingsCompletion, null);
            return true;
        }

        preCompletionSucceeded = false;
        // Set before the change starts so the finished handler records its result;
        // WaitForPreCompletion polls until the handler clears it.
        onPreCompletion = true;
        cancelId = Guid.NewGuid();
        secureCommunicationService.ChangeSecurityFunctionEnabledDisabled(passwordProtectableDeviceCommunicationService, ipAddress, 1, device, softwareResetMethodWithoutConnectionOpen, SecurityFunctionEnabledDisabled.Enable, cancelId, () => passwordProtectableDeviceCommunicationService.Cancel(cancelId), true, () => { }, false);
        await WaitForPreCompletion();
        // True only when the write finished with Succeeded.
        if (preCompletionSucceeded) userInteractionService.Notify(Properties.Resources.Notification, Properties.Resources.MessageForSettingsCompletion, null);
        return preCompletionSucceeded;

    }

    private void SecureCommunicationServiceWriteProcessFinished(object? sender, WriteProcessResults e)
    {
        // Finish events outside a pending completion are ignored.
        if (onPreCompletion)
        {
            preCompletionSucceeded = e == WriteProcessResults.Succeeded;
            onPreCompletion = false;
        }
    }

    /// <summary>
    /// Polls every 200 ms with no timeout and returns only after an Ask callback has run.
    /// </summary>
    private async Task WaitForUserResponse()
    {
        while (true)
        {
            if (answeredByYes || answeredByNo) return;

            await Task.Delay(200);
        }
    }

    /// <summary>
    /// Ends once the write-finished handler clears onPreCompletion.
    /// </summary>
    private async Task WaitForPreCompletion()
    {
        while (onPreCompletion) await Task.Delay(200);
    }
}
