/*
 * Popup view model with a single command. That command is always enabled and asks to close the
 * popup with an Ok reason.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Startup.ModalPopup;

internal class TutorialViewModel : PopupViewModelBase
{

    private DelegateCommand okCommand;
    public DelegateCommand OkCommand
        => okCommand ??= new(OnOkClicked, () => true);

    private void OnOkClicked()
    {
        RaiseCloseRequest(CloseReasons.Ok);
    }

}
