/*
 * Wraps a device communication in user feedback. It shows a cancellable wait window, awaits the
 * communication, then turns the result into a title and message shown as a notification. On
 * success with no completion notice requested, it only clears the window. The three
 * ExecuteCommunicationWithUserInteraction overloads differ only in what they take: a task that is
 * already created, a factory invoked after the wait window appears, or a typed result task. Each
 * one returns the result unchanged to the caller.
 */
using DDTool.Application.Common.Interface;
using DDTool.Application.Properties;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.KM;
using KM = DDTool.Domain.MonitoringDevice.KM;
using SD = System.Drawing;
using System;
using System.Threading.Tasks;

namespace DDTool.Application.Communication;

internal class CommunicationService
{
    #region fields

    /// <summary>
    /// 通信終了通知イベント
    /// </summary>
    internal event EventHandler<WriteProcessResults> WriteProcessFinished;

    #region protected

    /// <summary>
    /// Drives the wait window, the clearing of it and the final notification.
    /// </summary>
    protected readonly IUserInteractionService userInteractionService;

    #endregion

    #endregion

    #region construction destruction
    internal CommunicationService(IUserInteractionService userInteractionService)
    {
        this.userInteractionService = userInteractionService;
    }

    #endregion

    #region methods

    /// <summary>
    /// The cancel callback is handed to the wait window, so the user's cancel action reaches the
    /// running communication.
    /// </summary>
    internal void ShowCommunicating(Action cancelMethod)
    {
        //通信中通知ウインドウの表示
        string title = Resources.Communicating;
        string message = Resources.NotificationForCommunicating;
        userInteractionService.Wait(title, message, cancelMethod);
    }

    /// <summary>
    /// The flags are checked in a fixed order: canceled, timeout, invalid response, succeeded. A
    /// result with several flags set reports the first one in that order. Because the method is
    /// async void, callers cannot await the notification.
    /// </summary>
    internal async void ShowCommunicationResult(CommunicationResults results, bool needCompleteNotification, Action okAction = null)
    {
        string title = string.Empty;
        string message = string.Empty;

        if (results.IsCanceled)
        {
            title = Resources.Confirmation;
            message = Resources.ConfirmationForCommunicationCanceled;
        }
        else if (results.IsTimeout)
        {
            title = Resources.CommunicationError;
            message = Resources.NotificationForCommunicationTimeout;
        }
        else if (results.IsInvalidResponse)
        {
            title = Resources.CommunicationError;
            message = Resources.NotificationForInvalidResponse;
        }
        else if (results.IsSucceeded)
        {
            // On success without a completion notice, the wait window is cleared and no notice is
            // shown, so okAction is never invoked.
            if (!needCompleteNotification)
            {
                userInteractionService.Clear();
                return;
            }
            title = Resources.Confirmation;
            message = Resources.ConfirmationForCommunicationCompleted;
        }
        else
        {
            title = Resources.CommunicationError;
            message = Resources.NotificationForUnkownCommunicationFailure;
        }

        userInteractionService.Clear();
        // Awaiting here hands control back to the caller, so Notify runs after
        // ExecuteCommunicationWithUserInteraction has already returned its result.
        await Task.Delay(20);
        userInteractionService.Notify(title, message, okAction);
    }

    /// <summary>
    /// The task is received already created, so the communication may be running before the wait
    /// window is shown.
    /// </summary>
    internal async Task<CommunicationResults> ExecuteCommunicationWithUserInteraction(Task<CommunicationResults> writeMethodAsync, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null)
    {
        ShowCommunicating(cancelMethod);
        CommunicationResults result = await writeMethodAsync;

        ShowCommunicationResult(result, needCompleteNotification, okActionAfterFinalNotified);

        return result;
    }

    /// <summary>
    /// The factory is invoked only after the wait window is shown, so the communication starts
    /// under it.
    /// </summary>
    internal async Task<CommunicationResults> ExecuteCommunicationWithUserInteraction(Func<Task<CommunicationResults>> writeMethodAsync, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null)
    {
        ShowCommunicating(cancelMethod);
        CommunicationResults result = await writeMethodAsync.Invoke();

        ShowCommunicationResult(result, needCompleteNotification, okActionAfterFinalNotified);

        return result;
    }

    /// <summary>
    /// The typed result goes to the same notification logic, and its payload is returned to the
    /// caller untouched.
    /// </summary>
    internal async Task<CommunicationResults<T>> ExecuteCommunicationWithUserInteraction<T>(Task<CommunicationResults<T>> communicationMethodAsync, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null)
    {
        ShowCommunicating(cancelMethod);
        CommunicationResults<T> result = await communicationMethodAsync;

        ShowCommunicationResult(result, needCompleteNotification, okActionAfterFinalNotified);

        return result;
    }
    #endregion
}
