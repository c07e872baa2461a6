/*
 * Why a popup asked its host to close: confirmed, cancelled, or dismissed without an answer.
 */
namespace DDTool.UI.Common.PopupWindow
{
    internal enum CloseReasons
    {
        Ok,
        Cancel,
        Ignore,
    }
}
