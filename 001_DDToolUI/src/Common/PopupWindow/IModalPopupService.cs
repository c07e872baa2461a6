/*
 * Contract through which view models ask a host to show a modal popup for a given popup view
 * model, or to clear it. Both requests travel to the host as events.
 */
using System;

namespace DDTool.UI.Common.PopupWindow
{
    internal delegate void PopupWindowShowRequestedEventHandler(object sender, PopupWindowShowEventArgs e);
    internal interface IModalPopupService
    {
        void ShowModalPopup(object sender, PopupViewModelBase viewModel);
        void ClearModalPopup();
        event PopupWindowShowRequestedEventHandler PopupWindowShowRequested;
        event EventHandler PopupWindowClearRequested;
    }
}
