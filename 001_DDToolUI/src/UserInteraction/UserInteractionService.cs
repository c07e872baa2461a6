/*
 * Turns notify, wait, ask and input requests from the application layer into popups. Each method
 * builds a UserInteractionViewModel through the constructor that matches the kind of request and
 * hands it to the modal popup service, with this service as the sender. Clear asks the popup
 * service to remove the current popup.
 */
using System;
using DDTool.Application.UserInteraction;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.UserInteraction
{
    public class UserInteractionService: IUserInteractionService
    {
        private readonly IModalPopupService modalPopupService;

        internal UserInteractionService(IModalPopupService modalPopupService)
        {
            this.modalPopupService = modalPopupService;
        }

        void IUserInteractionService.Notify(string title, string message, Action okAction)
        {
            var vm = new UserInteractionViewModel(title, message, okAction);
            modalPopupService.ShowModalPopup(this, vm);
        }

        /// <summary>
        /// The true flag picks the wait constructor, whose popup has only a cancel button.
        /// </summary>
        void IUserInteractionService.Wait(string title, string message, Action cancelAction)
        {
            var vm = new UserInteractionViewModel(title, message, cancelAction, true);
            modalPopupService.ShowModalPopup(this, vm);
        }

        void IUserInteractionService.Ask(string title, string message, Action yesAction, Action noAction)
        {
            var vm = new UserInteractionViewModel(title, message, yesAction, noAction);
            modalPopupService.ShowModalPopup(this, vm);
        }

        void IUserInteractionService.RequestForInput(string title, string message, InputTextInfo inputTextInfo, Func<string, bool> canOk, Action<string> okAction, Action cancelAction)
        {
            var vm = new UserInteractionViewModel(title, message, inputTextInfo, canOk, okAction, cancelAction);
            modalPopupService.ShowModalPopup(this, vm);
        }

        /// <summary>
        /// Delegates to the popup service, which empties the main window's popup slots.
        /// </summary>
        void IUserInteractionService.Clear()
        {
            modalPopupService.ClearModalPopup();
        }
    }
}
