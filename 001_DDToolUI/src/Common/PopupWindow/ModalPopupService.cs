/*
 * Turns popup requests into events for whichever host has subscribed; with no subscriber, a
 * request does nothing. The methods are explicit interface members, so callers must hold an
 * IModalPopupService.
 */
using System;

namespace DDTool.UI.Common.PopupWindow
{
    internal class ModalPopupService : IModalPopupService
    {
        public event PopupWindowShowRequestedEventHandler? PopupWindowShowRequested;
        public event EventHandler? PopupWindowClearRequested;

        void IModalPopupService.ShowModalPopup(object sender, PopupViewModelBase viewModel)
        {
            PopupWindowShowRequested?.Invoke(sender, new PopupWindowShowEventArgs(viewModel));
        }

        void IModalPopupService.ClearModalPopup()
        {
            PopupWindowClearRequested?.Invoke(null, EventArgs.Empty);
        }
    }
}
