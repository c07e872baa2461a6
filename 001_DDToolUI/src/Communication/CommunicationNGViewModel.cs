/*
 * Popups that tell the user a communication did not succeed: CommunicationNGViewModel when the
 * communication test answered but the page cannot go on (what was confirmed is named by
 * CommunicationConfirmContents), CommunicationErrorViewModel with the failure of a communication's
 * results. OK closes either with the Ok reason.
 */
using DDTool.Domain.Communication;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;

namespace DDTool.UI.Communication
{
    internal enum CommunicationConfirmContents
    {
        Completed,
    }

    internal class CommunicationNGViewModel : PopupViewModelBase
    {
        public CommunicationConfirmContents ConfirmContent { get; }

        public string Message => ResourceManagers.GetApplicationString("NotificationForInvalidResponse");

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Ok));

        internal CommunicationNGViewModel(CommunicationConfirmContents confirmContent)
        {
            ConfirmContent = confirmContent;
        }
    }

    internal class CommunicationErrorViewModel : PopupViewModelBase
    {
        public string Message { get; }

        private DelegateCommand? okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(() => RaiseCloseRequest(CloseReasons.Ok));

        internal CommunicationErrorViewModel(CommunicationResults results)
        {
            Message = ResourceManagers.GetApplicationString(
                results.IsCanceled ? "ConfirmationForCommunicationCanceled"
                : results.IsTimeout ? "NotificationForCommunicationTimeout"
                : results.IsInvalidResponse ? "NotificationForInvalidResponse"
                : "NotificationForUnkownCommunicationFailure");
        }
    }
}
