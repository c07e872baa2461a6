/*
 * Base class for popup view models. A popup asks its host to close by raising CloseRequested,
 * either with a close reason or with null arguments.
 */
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.Common.PopupWindow
{
    internal delegate void PopupWindowCloseRequestedEventHandler(object sender, PopupWindowCloseEvnetArgs? e);

    internal class PopupViewModelBase : PropertyChangeNotifier
    {
        internal event PopupWindowCloseRequestedEventHandler? CloseRequested;

        internal void RaiseCloseRequest(CloseReasons closeReason)
        {
            CloseRequested?.Invoke(this, new PopupWindowCloseEvnetArgs(closeReason));
        }

        internal void RaiseCloseRequest()
        {
            // Handlers of this event must expect a null argument from this overload.
            CloseRequested?.Invoke(this, null);
        }
    }
}
