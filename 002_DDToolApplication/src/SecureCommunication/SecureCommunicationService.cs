/*
 * Runs password-guarded work against devices that have a security function: writing settings, and
 * switching that function on or off. Each entry point opens a connection, reads whether the
 * function is enabled, and then either acts at once or walks the user through password dialogs
 * whose OK callbacks carry on the device work. An unlock reads a nonce and sends data built from
 * it and the password, and the default password forces a password change before the write.
 * Instance fields hold the last accepted password and the yes/no flags that let an await wait for
 * the keep-password answer. Outcomes reach subscribers through the WriteProcessFinished event.
 */
using System.Net;
using System.Text.RegularExpressions;
using DDTool.Application.Communication;
using DDTool.Application.Properties;
using DDTool.Application.UserInteraction;
using DDTool.Domain.Common.ExtensionMethod;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.SecureCommunication
{
    /// <summary>
    /// Builds on CommunicationService, whose ShowCommunicating, ShowCommunicationResult,
    /// ExecuteCommunicationWithUserInteraction and userInteractionService are used throughout; one
    /// instance keeps its password and answer state across calls.
    /// </summary>
    internal class SecureCommunicationService:CommunicationService
    {
        /// <summary>
        /// Set by the Yes callback of the keep-password question; WaitForUserResponse polls it
        /// together with answeredByNo, and ConfirmForPasswordTemporaryKeeping resets both before
        /// asking.
        /// </summary>
        private bool answeredByYes = false;
        /// <summary>
        /// Set by the No callback, so the polling loop also ends when the user declines.
        /// </summary>
        private bool answeredByNo = false;
        //付属パスワード入力ダイアログ表示時に同じ入力をしたユーザーが表示されるとデフォルトパスワードが入ったように見えるためその対策
        private string recentPasswordForReuse = null;

		/// <summary>
		/// Raised when a flow reaches its final state; retry paths only show a result dialog and
		/// raise nothing until the retried flow itself finishes.
		/// </summary>
		internal event EventHandler<WriteProcessResults> WriteProcessFinished;
        /// <summary>
        /// Hands the interaction service to the base class, which exposes it as
        /// userInteractionService.
        /// </summary>
        internal SecureCommunicationService(IUserInteractionService userInteractionService):base(userInteractionService)
        {
            
        }
        /// <summary>
        /// Entry point for writing settings: writeMethodWithoutConnectionOpen must run over a
        /// connection that is already open. Being async void, callers can't await it and learn the
        /// outcome only through WriteProcessFinished. With reusePasswordForced true, the last
        /// accepted password is used without a dialog.
        /// </summary>
        internal async void WriteForPasswordProtectableDevice(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device
            , Func<Task<CommunicationResults>> writeMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification,Action okActionAfterFinalNotified=null, bool reusePasswordForced=false)
        {
            // Shows the in-progress state, with cancelMethod as its cancel handler, before any
            // await.
            ShowCommunicating(cancelMethod);
            //ここを動機にしないとタイミングによってはアイコンの色が赤になってしまう
			bool isConnected = await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId);
			if (!isConnected)
			{
				// An all-false result is shown for the failed connect, with no follow-up action,
				// and the flow ends as Failed.
				ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,null);
				WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
				return;
			}
            
            // Reads the device's security setting while keeping the link open; the branch below
            // checks the device object passed to this read.
            var result =  await passwordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabledKeepingConnection(ipAddress, unitId, device, cancelId);
            // Cancel and error both close the link and show the result with the caller's final
            // action; they differ only in the reported outcome.
            if(result.IsCanceled)
            {
                passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                ShowCommunicationResult(result,false,okActionAfterFinalNotified);
                WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                return;
            }
            if(result.IsAnyErrorOccured)
            {
                passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                ShowCommunicationResult(result,false,okActionAfterFinalNotified);
                WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                return;
            }
            //SecurityFunctionが無効の場合書き込み処理をそのまま実行
            if (device.SecurityFunctionEnabledDisabled == SecurityFunctionEnabledDisabled.Disable)
            {
                // With security off, the write runs over the connection still open from
                // ConnectAsync, with no password step.
                result = await ExecuteCommunicationWithUserInteraction(writeMethodWithoutConnectionOpen, cancelMethod, needCompleteNotification, okActionAfterFinalNotified);
				// Maps the write result to an event; a result that is none of canceled, error or
				// succeeded raises nothing.
				if (result.IsCanceled)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
				}
				else if (result.IsAnyErrorOccured)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
				}
				else if (result.IsSucceeded)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
                }
				return;
            }
            // Without a kept password a dialog will follow, so the link is closed first, and
            // isConnected becomes the negation of Disconnect's return value, which tells the
            // unlock closure whether to reconnect. With a kept password the link stays open and
            // isConnected stays true.
            if (device.TemporaryKeptPasswordText == null)
            {
                isConnected = !passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
            }
            // Continues along the password path; control comes back here as soon as the unlock
            // closure reaches its first await or the dialog is shown.
            ExecuteTemporaryUnlock(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected,
                writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced);
        }

        /// <summary>
        /// Switches the security function to requestedValue and then resets the device through
        /// softwareResetMethodWithoutConnectionOpen. With readSecurityFunction false there is no
        /// connect and no read: the decision uses the value already stored on device, and
        /// isConnected stays false, so the later steps connect on their own.
        /// </summary>
        internal async void ChangeSecurityFunctionEnabledDisabled(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device
            , Func<Guid,Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen, SecurityFunctionEnabledDisabled requestedValue, Guid cancelId, Action cancelMethod, bool needCompleteNotification,Action okActionAfterFinalNotified = null, bool readSecurityFunction = true)
        {
            ShowCommunicating(cancelMethod);
            var isConnected = false;
            if (readSecurityFunction)
            {
                //ここを動機にしないとタイミングによってはアイコンの色が赤になってしまう
                isConnected = await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId);
                if (!isConnected)
                {
                    ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,null);
                    WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                    return;
                }

                // Same read as in the write path; cancel and error below end the flow without any
                // password step.
                var result = await passwordProtectableDeviceCommunicationService.ReadSecurityFunctionEnabledDisabledKeepingConnection(ipAddress, unitId, device, cancelId);
                if (result.IsCanceled)
                {
                    passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(result,false,okActionAfterFinalNotified);
                    WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                    return;
                }
                if (result.IsAnyErrorOccured)
                {
                    passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(result,false,okActionAfterFinalNotified);
                    WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                    return;
                }
            }

	        //SecurityFunctionの状態が要求とデバイスのステータスが一致する場合は処理完了
	        if (requestedValue == device.SecurityFunctionEnabledDisabled)
	        {
		        // Disconnect is called even when readSecurityFunction skipped the connect; the
		        // no-change notice runs the caller's final action on OK, and the flow counts as
		        // Succeeded.
		        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
		        userInteractionService.Notify(Resources.NotificationForNoChangesRequired, Resources.MessageForSecurityFuncNoChangesRequired, okActionAfterFinalNotified);
		        WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
		        return;
            }
            // Same rule as in the write path. When enabling, the lock dialog is shown even with a
            // kept password, so in that case the open link is held across both dialogs.
            if (device.TemporaryKeptPasswordText == null)
            {
                isConnected = !passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
            }
            //保留パスワードが保持されている場合はパスワード入力を行わずにロック・アンロックを実行する
            ExecuteSecurityFunctionChange(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected, softwareResetMethodWithoutConnectionOpen,
                cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified);
        }


		/// <summary>
		/// Picks the password source in this order: the last accepted password when reuse is
		/// forced, then the device's kept password, else the unlock dialog. All three feed the same
		/// OK closure.
		/// </summary>
		private void ExecuteTemporaryUnlock(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, bool isConnected,
					Func<Task<CommunicationResults>> writeMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null, bool reusePasswordForced=false)
		{
			// The closure is built first so that every password source runs the same
			// unlock-and-write steps.
			var okAction = OkActionOnTemporaryUnlockPasswordInput(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, 
                needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced);
			if (reusePasswordForced && recentPasswordForReuse != null)
			{
				okAction.Invoke(recentPasswordForReuse);
				return;
			}
			if (device.TemporaryKeptPasswordText != null)
			{
				okAction.Invoke(device.TemporaryKeptPasswordText);
				return;
			}
			ShowPasswordInputRequestForTemporaryUnlock(okAction);
		}

		/// <summary>
		/// Returns the closure that runs once a password is available. It connects if needed, reads
		/// a nonce and unlocks with data built from the password and nonce. Then it either forces a
		/// password change for the default password, or offers to keep the password, reconnects and
		/// runs the write. Failures during the unlock stage offer a retry through
		/// ExecuteTemporaryUnlock instead of ending the flow.
		/// </summary>
		private Action<string> OkActionOnTemporaryUnlockPasswordInput(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, bool isConnected,
					Func<Task<CommunicationResults>> writeMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified, bool reusePasswordForced=false)
		{
			return async (string input) =>
			{
				ShowCommunicating(cancelMethod);
				// isConnected is the captured parameter; false means the link was closed before
				// the dialog.
				if (!isConnected)
				{
					bool reconnected = await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId);
					if (!reconnected)
					{
						passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        // The OK action of the failure dialog restarts the unlock with isConnected
                        // false and without reusePasswordForced, so the retry takes the kept
                        // password or asks again.
                        ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,() => ExecuteTemporaryUnlock(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, reconnected, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified));
						return;
					}
				}
				var nonceReadResult = await passwordProtectableDeviceCommunicationService.ReadNonceKeepingConnection(ipAddress, unitId, cancelId);
				// A canceled nonce read ends the flow as Canceled, while an error below offers a
				// retry like a failed connect.
				if (nonceReadResult.IsCanceled)
				{
					passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
					ShowCommunicationResult(nonceReadResult, false, okActionAfterFinalNotified);
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
					return;
				}
				if (nonceReadResult.IsAnyErrorOccured)
				{
					passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(nonceReadResult,false,() => ExecuteTemporaryUnlock(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, false, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified));
					return;
				}
				// The nonce comes back in the result's Option and is turned into bytes for
				// GetDataForUnlock, so the data sent depends on both the password and this read.
				byte[] nonce = nonceReadResult.Option.ToBytes();
				byte[] data = PasswordProtectableDevice.GetDataForUnlock(input, nonce);
				var unlockResult = await passwordProtectableDeviceCommunicationService.UnlockKeepingConnection(ipAddress, unitId, data, cancelId);
				if (unlockResult.IsAnyErrorOccured)
				{
					passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
					// A rejected unlock clears the kept password, so the retry prompts instead of
					// sending the same value again.
					device.TemporaryKeptPasswordText = null;
                    ShowCommunicationResult(unlockResult, false,()=>ExecuteTemporaryUnlock(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, false, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified));
					return;
				}
                // Stored only after the device accepted it, so a later forced reuse replays a
                // password that worked.
                recentPasswordForReuse = input;
                // The link is closed before any dialog that may follow, and is reopened below
                // before the write.
                passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
				// The default password is not kept: the flow branches into the change dialogs, and
				// the write runs only after a new password is set.
				if (input == PasswordProtectableDevice.DefaultPasswordText)
				{
					ExecutePasswordChangeProcess(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device,writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced); 
					return;
                }
				//保留パスワードが登録されていない場合は確認
				if (device.TemporaryKeptPasswordText == null && !reusePasswordForced)
				{
					await ConfirmForPasswordTemporaryKeeping(device, input);
				}
				// Reconnects for the write because the link was closed before the question; the
				// result also updates the captured isConnected.
				isConnected = await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId);
				if (!isConnected)
				{
					passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,null);
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
					return;
				}
				// The write relies on the connection opened just above, and the link is closed
				// right after it, whatever the outcome.
				var communicationResult = await ExecuteCommunicationWithUserInteraction(writeMethodWithoutConnectionOpen, cancelMethod, needCompleteNotification, okActionAfterFinalNotified);

				passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);

				if (communicationResult.IsCanceled)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
				}
				else if (communicationResult.IsAnyErrorOccured)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
				}
				else if (communicationResult.IsSucceeded)
				{
					WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
				}
			};
		}

		/// <summary>
		/// Asks for a new password twice, changes it on the device and then runs the pending write.
		/// A mismatch shows a notice whose OK restarts this method, and connect or change failures
		/// offer the same restart. Canceling either dialog locks the settings again through
		/// ExecuteSettingsLock.
		/// </summary>
		private void ExecutePasswordChangeProcess(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device,
            Func<Task<CommunicationResults>> writeMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null, bool reusePasswordForced = false)
        {
            userInteractionService.Clear();
            
            #region  パスワードセレクターのShow()から戻ったときの処理
            ShowPasswordInputRequestForPasswordChange (firstInput=>
            {
                ShowPasswordInputRequestForConfirmation(async (string input) =>
                {
                    // Plain string comparison, so entries that differ only in case or trailing
                    // spaces count as a mismatch.
                    if (firstInput != input)
                    {
                        ShowPasswordMismatch(() => ExecutePasswordChangeProcess(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced));
                        return;
                    }
                    // The change data is built before connecting and depends only on the new
                    // password; no nonce read comes before this change.
                    var data = PasswordProtectableDevice.GetDataForPasswordChange(input);
                    ShowCommunicating(cancelMethod);
                    if (!await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId))
                    {
                        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        ShowCommunicationResult(new CommunicationResults(false, false, false, false), false, () => ExecutePasswordChangeProcess(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced));
                        return;
                    }
                    var changeResult = await passwordProtectableDeviceCommunicationService.ChangePasswordKeepingConnection(ipAddress, unitId, data, cancelId);
                    if (changeResult.IsAnyErrorOccured)
                    {
                        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        ShowCommunicationResult(changeResult, false, () => ExecutePasswordChangeProcess(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, writeMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, reusePasswordForced));
                        return;
                    }
                    // The new password becomes the reuse candidate and may also become the kept
                    // password through the question that follows.
                    recentPasswordForReuse = input;
                    await ConfirmForPasswordTemporaryKeeping(device, input);
                    // The write runs only after the keep question has been answered.
                    var communicationResult = await ExecuteCommunicationWithUserInteraction(writeMethodWithoutConnectionOpen, cancelMethod, needCompleteNotification, okActionAfterFinalNotified);
                    if (communicationResult.IsCanceled)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                    }
                    else if (communicationResult.IsAnyErrorOccured)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                    }
                    else if (communicationResult.IsSucceeded)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
                    }
                }
                , async () => await ExecuteSettingsLock(passwordProtectableDeviceCommunicationService, ipAddress, unitId, cancelId, cancelMethod));
            }
            ,async () => await ExecuteSettingsLock (passwordProtectableDeviceCommunicationService,ipAddress , unitId, cancelId, cancelMethod));
            #endregion
		}

        /// <summary>
        /// Locks the settings again when a password change is canceled. The lock runs without a
        /// completion notice. A successful lock is still reported as Canceled because the pending
        /// write never ran, and only a failed lock reports Failed.
        /// </summary>
        private async Task ExecuteSettingsLock(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, Guid cancelId, Action cancelMethod)
		{
            var lockResult = await ExecuteCommunicationWithUserInteraction(passwordProtectableDeviceCommunicationService.Lock(ipAddress, unitId, cancelId), cancelMethod,false,null);
			if (lockResult.IsCanceled)
			{
				WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
			}
			else if (lockResult.IsAnyErrorOccured)
			{
				WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
			}
			else
			{
				WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
			}
		}

		/// <summary>
		/// Unlock dialog for the write path: input is limited by the device's password name,
		/// maximum length, half-width rule and accepted-character pattern, and checked with the
		/// unlock validator. No cancel action is passed.
		/// </summary>
		private void ShowPasswordInputRequestForTemporaryUnlock(Action<string> okAction)
        {
			var title = Resources.InputPassword;
			var message = Resources.MessageForInputPassword_TemporaryUnlock;
			var inputInfo = new InputTextInfo(PasswordProtectableDevice.NameOfPassword, PasswordProtectableDevice.MaxLengthOfPassword,
				PasswordProtectableDevice.OnlyHalfWidthPassword, new Regex(PasswordProtectableDevice.AcceptableTextsPattern),true);
			Func<string, bool> validInput = input => PasswordProtectableDevice.IsValidPasswordForUnlock(input);
			userInteractionService.RequestForInput(title, message, inputInfo, validInput, okAction);
		}
		/// <summary>
		/// First dialog of a password change; it checks entries with IsValidPasswordForLock rather
		/// than the unlock check, since the entry becomes the device's new password.
		/// </summary>
		private void ShowPasswordInputRequestForPasswordChange(Action<string> okAction, Action cancelAction)
        {
			var title = Resources.ChangePassword;
			var message = Resources.MessageForChangePassword;
			var inputInfo = new InputTextInfo(PasswordProtectableDevice.NameOfPassword, PasswordProtectableDevice.MaxLengthOfPassword,
				PasswordProtectableDevice.OnlyHalfWidthPassword, new Regex(PasswordProtectableDevice.AcceptableTextsPattern), true);
			Func<string, bool> validInput = input => PasswordProtectableDevice.IsValidPasswordForLock(input);
			userInteractionService.RequestForInput(title, message, inputInfo, validInput, okAction, cancelAction);
		}
		/// <summary>
		/// Second entry of a new password, checked with the same lock validator; callers compare it
		/// with the first entry.
		/// </summary>
		private void ShowPasswordInputRequestForConfirmation(Action<string> okAction, Action cancelAction)
		{
			var title = Resources.ReInputPassword;
			var message = Resources.MessageForReInputPassword;
			var inputInfo = new InputTextInfo(PasswordProtectableDevice.NameOfPassword, PasswordProtectableDevice.MaxLengthOfPassword,
				PasswordProtectableDevice.OnlyHalfWidthPassword, new Regex(PasswordProtectableDevice.AcceptableTextsPattern), true);
			Func<string, bool> validInput = input => PasswordProtectableDevice.IsValidPasswordForLock(input);
			userInteractionService.RequestForInput(title, message, inputInfo, validInput, okAction, cancelAction);
		}

		/// <summary>
		/// Mismatch notice whose OK action restarts the caller's input sequence.
		/// </summary>
		private void ShowPasswordMismatch(Action okAction)
		{
			var title = Resources.PasswordMismatch;
			var message = Resources.MessageForPasswordMismatch;
			userInteractionService.Notify(title, message, okAction);
		}

        /// <summary>
        /// Chooses the direction from the device's current state rather than from requestedValue;
        /// callers reach it only when the two differ, so a current Enable here means disabling.
        /// </summary>
        private void ExecuteSecurityFunctionChange(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, bool isConnected,
                    Func<Guid,Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified = null)
        {
            //共通のキャンセルアクション
            Action cancelAction = () =>
            {
                // Shared by both dialogs: a cancel reports Canceled and then runs the caller's
                // final action, with no lock step.
                WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                okActionAfterFinalNotified?.Invoke();
            };

            
	        //セキュリティ機能を無効にする方向で変更しようとしている場合
	        if (device.SecurityFunctionEnabledDisabled == SecurityFunctionEnabledDisabled.Enable)
	        {
		        var okActionForUnlock = OkActionOnPasswordInputForSecurityFunctionDisabling(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected,
			        softwareResetMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified);
                // A kept password skips the unlock dialog; in that case the caller left the
                // connection open.
                if (device.TemporaryKeptPasswordText != null)
                {
                    okActionForUnlock.Invoke(device.TemporaryKeptPasswordText);
                    return;
                }
                // This dialog offers cancel, unlike the temporary unlock dialog.
                ShowPasswordInputRequestForSecurityFunctionUnlock(okActionForUnlock, cancelAction);
                return;
	        }
	        //セキュリティ機能を有効にする方向で変更しようとしている場合
            //パスワードを二回入力することで、パスワードミスタイプを防ぐ
            else
            {
                // Enabling always asks for a new password and ignores any kept one; the returned
                // closure asks for it a second time.
                var okActionForLock = OkActionOnPasswordInputForSecurityFunctionEnabling(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected,
		        softwareResetMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified, cancelAction);
                ShowPasswordInputRequestForSecurityFunctionLock(okActionForLock,cancelAction);
            }
		}

        /// <summary>
        /// Closure that unlocks with the entered password and turns the function off. The steps run
        /// on one connection: an optional connect, the nonce read, the unlock, the write of
        /// Disable, then the software reset. Any failure closes the link, shows the result with the
        /// caller's final action and ends the flow without a retry.
        /// </summary>
        private Action<string> OkActionOnPasswordInputForSecurityFunctionDisabling(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, bool isConnected,
                    Func<Guid,Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified)
        {
           return async (string input) =>
	        {
		        if (!isConnected)
		        {
                    ShowCommunicating(cancelMethod);
			        if (!await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId))
			        {
						passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,okActionAfterFinalNotified);
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
				        return;
			        }
		        }
		        var nonceReadResult = await passwordProtectableDeviceCommunicationService.ReadNonceKeepingConnection(ipAddress, unitId, cancelId);
		        if (nonceReadResult.IsAnyErrorOccured)
		        {
			        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(nonceReadResult,false,okActionAfterFinalNotified);
			        // Inside the error branch, IsCanceled decides between Canceled and Failed as
			        // the reported outcome.
			        if (nonceReadResult.IsCanceled)
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
			        }
			        else
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
			        }
			        return;
		        }
		        //前もって仕様することがわかっているので先にBytes化する
                byte[] nonce = nonceReadResult.Option.ToBytes();
		        byte[] data = PasswordProtectableDevice.GetDataForUnlock(input, nonce);
		        var unlockResult = await passwordProtectableDeviceCommunicationService.UnlockKeepingConnection(ipAddress, unitId, data, cancelId);
		        if (unlockResult.IsAnyErrorOccured)
		        {
			        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
			        // A rejected unlock clears the kept password, so the next attempt prompts.
			        device.TemporaryKeptPasswordText = null;
                    ShowCommunicationResult(unlockResult,false,okActionAfterFinalNotified);
			        if (unlockResult.IsCanceled)
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
			        }
			        else
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
			        }
			        return;
		        }
		        // Sent on the same connection straight after the unlock.
		        var writeSecurityResult = await passwordProtectableDeviceCommunicationService.WriteSecurityFunctionEnabledKeepingConnection(ipAddress, unitId, device, SecurityFunctionEnabledDisabled.Disable, cancelId);
		        if (writeSecurityResult.IsAnyErrorOccured)
		        {
			        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    ShowCommunicationResult(writeSecurityResult,false,okActionAfterFinalNotified);
			        if (writeSecurityResult.IsCanceled)
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
			        }
			        else
			        {
				        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
			        }
			        return;
		        }
		        if (writeSecurityResult.IsSucceeded)
		        {
			        // With the function off, no password is needed, so the kept password is
			        // dropped.
			        device.TemporaryKeptPasswordText = null;
		        }
		        // The reset receives cancelId and uses the open connection. The link is closed
		        // after it, and only this final result honors needCompleteNotification.
		        var result = await softwareResetMethodWithoutConnectionOpen.Invoke(cancelId);
		        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                ShowCommunicationResult(result,needCompleteNotification,okActionAfterFinalNotified);
		        if (result.IsCanceled)
		        {
			        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
		        }
		        else if (result.IsAnyErrorOccured)
		        {
			        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
		        }
		        else if (result.IsSucceeded)
		        {
			        WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
		        }
		        return;
	        };	

        }

        /// <summary>
        /// Returns the lock dialog's OK action. It asks for the password again, and on a match sets
        /// it as the device password, writes Enable and resets the device. Failures close the link
        /// and end the flow without a retry. A mismatch restarts ExecuteSecurityFunctionChange with
        /// the same isConnected.
        /// </summary>
        private Action<string> OkActionOnPasswordInputForSecurityFunctionEnabling(IPasswordProtectableDeviceCommunicationService passwordProtectableDeviceCommunicationService, IPAddress ipAddress, byte unitId, PasswordProtectableDevice device, bool isConnected,
            Func<Guid, Task<CommunicationResults>> softwareResetMethodWithoutConnectionOpen, Guid cancelId, Action cancelMethod, bool needCompleteNotification, Action okActionAfterFinalNotified, Action cancelAction)
        {
            return (string firstInput) =>
            {
                ShowPasswordInputRequestForConfirmation(async (string input) =>
                {
                    if (firstInput != input)
                    {
                        ShowPasswordMismatch(() => ExecuteSecurityFunctionChange(passwordProtectableDeviceCommunicationService, ipAddress, unitId, device, isConnected,
                            softwareResetMethodWithoutConnectionOpen, cancelId, cancelMethod, needCompleteNotification, okActionAfterFinalNotified));
                        return;
                    }
                    // When the link was left open because a password was kept, it has been held
                    // across both dialogs and is used as it is.
                    if (!isConnected)
                    {
                        ShowCommunicating(cancelMethod);
                        if (!await passwordProtectableDeviceCommunicationService.ConnectAsync(ipAddress, cancelId))
                        {
                            passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                            ShowCommunicationResult(new CommunicationResults(false, false, false, false),false,okActionAfterFinalNotified);
                            WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                            return;
                        }
                    }
                    // The new password is applied without a nonce or unlock step, and Enable is
                    // then written on the same connection.
                    var data = PasswordProtectableDevice.GetDataForPasswordChange(input);
                    var result = await passwordProtectableDeviceCommunicationService.ChangePasswordKeepingConnection(ipAddress, unitId, data, cancelId);
                    if (result.IsAnyErrorOccured)
                    {
                        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        ShowCommunicationResult(result,false, okActionAfterFinalNotified);
                        if (result.IsCanceled)
                        {
                            WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                        }
                        else
                        {
                            WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                        }
                        return;
                    }
                    var writeSecurityResult = await passwordProtectableDeviceCommunicationService.WriteSecurityFunctionEnabledKeepingConnection(ipAddress, unitId, device, SecurityFunctionEnabledDisabled.Enable, cancelId);
                    if (writeSecurityResult.IsAnyErrorOccured)
                    {
                        passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                        ShowCommunicationResult(writeSecurityResult,false,okActionAfterFinalNotified);
                        if (writeSecurityResult.IsCanceled)
                        {
                            WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                        }
                        else
                        {
                            WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                        }
                        return;
                    }
                    // The link is closed after the reset and before the keep question, so the
                    // dialog does not hold the connection.
                    var softwareResetResult = await softwareResetMethodWithoutConnectionOpen.Invoke(cancelId);
                    passwordProtectableDeviceCommunicationService.Disconnect(ipAddress, cancelId);
                    //パスワード変更が成功している場合はパスワードの一時保持を確認する
                    if (softwareResetResult.IsSucceeded&&!softwareResetResult.IsInvalidResponse)
                    {
                        await ConfirmForPasswordTemporaryKeeping(device, input);
                    }

                    // The result is shown only after any keep question has been answered, because
                    // that question is awaited first.
                    ShowCommunicationResult(softwareResetResult, needCompleteNotification, okActionAfterFinalNotified);
                    if (softwareResetResult.IsCanceled)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Canceled);
                    }
                    else if (softwareResetResult.IsAnyErrorOccured)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Failed);
                    }
                    else if (softwareResetResult.IsSucceeded)
                    {
                        WriteProcessFinished?.Invoke(this, WriteProcessResults.Succeeded);
                    }
                }, cancelAction);
            };
        }

        /// <summary>
        /// Asks whether to keep the password on the device object and waits for the answer. Both
        /// flags are reset first, so an answer to an earlier question can't end the wait at once.
        /// Yes stores input as TemporaryKeptPasswordText, and No leaves it unchanged.
        /// </summary>
        private async Task ConfirmForPasswordTemporaryKeeping(PasswordProtectableDevice device, string input)
        {
            answeredByYes = false;
            answeredByNo = false;

            userInteractionService.Ask(Resources.TemporaryPasswordKeeping, Resources.MessageForTemporaryPasswordKeeping, () =>
            {
                device.TemporaryKeptPasswordText = input;
                answeredByYes = true;
            }
            ,()=> answeredByNo=true);

            await WaitForUserResponse();
        }

        /// <summary>
        /// Lock dialog for enabling the function; it uses the lock validator and offers cancel.
        /// </summary>
        private void ShowPasswordInputRequestForSecurityFunctionLock(Action<string> okAction, Action cancelAction)
        {
	        var title = Resources.InputPassword;
	        var message = Resources.MessageForInputPassword_Lock;
	        var inputInfo = new InputTextInfo(PasswordProtectableDevice.NameOfPassword, PasswordProtectableDevice.MaxLengthOfPassword,
		        PasswordProtectableDevice.OnlyHalfWidthPassword, new Regex(PasswordProtectableDevice.AcceptableTextsPattern), true);
	        Func<string, bool> validInput = input => PasswordProtectableDevice.IsValidPasswordForLock(input);
	        userInteractionService.RequestForInput(title, message, inputInfo, validInput, okAction, cancelAction);
        }
	
        /// <summary>
        /// Unlock dialog for disabling the function; it uses the unlock validator and offers
        /// cancel.
        /// </summary>
        private void ShowPasswordInputRequestForSecurityFunctionUnlock(Action<string> okAction, Action cancelAction)
        {
	        var title = Resources.InputPassword;
	        var message = Resources.MessageForInputPassword_Unlock;
	        var inputInfo = new InputTextInfo(PasswordProtectableDevice.NameOfPassword, PasswordProtectableDevice.MaxLengthOfPassword,
		        PasswordProtectableDevice.OnlyHalfWidthPassword, new Regex(PasswordProtectableDevice.AcceptableTextsPattern), true);
	        Func<string, bool> validInput = input => PasswordProtectableDevice.IsValidPasswordForUnlock(input);
	        userInteractionService.RequestForInput(title, message, inputInfo, validInput, okAction, cancelAction);
		}

		/// <summary>
		/// Polls the two answer flags every 200 ms and returns only after a callback of the Ask
		/// dialog has set one. There is no timeout, so an unanswered dialog keeps the awaiting flow
		/// suspended.
		/// </summary>
		private async Task WaitForUserResponse()
		{
			while (true)
			{
				if (answeredByYes || answeredByNo)
				{
					break;
				}
				await Task.Delay(200);
			}
			return;
		}
	}
}
