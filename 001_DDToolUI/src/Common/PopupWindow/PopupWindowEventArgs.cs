/*
 * Event argument objects for the popup flow. One carries the reason a popup asked to close; the
 * other carries the view model a popup should be shown for.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal class PopupWindowCloseEvnetArgs
    {
        internal CloseReasons CloseReason { get; }

        internal PopupWindowCloseEvnetArgs(CloseReasons closeReason)
        {
            CloseReason = closeReason;
        }
    }

    internal class PopupWindowShowEventArgs
    {
        internal PopupViewModelBase PopupWindowViewModel { get; }

        internal PopupWindowShowEventArgs(PopupViewModelBase popupViewModel)
        {
            this.PopupWindowViewModel = popupViewModel;
        }
    }
}
