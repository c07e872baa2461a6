/*
 * Backs the data-change confirmation popup with two always-enabled commands, each created on first
 * access. They ask the popup base to close with CloseReasons.Cancel or CloseReasons.Ok, so the
 * caller can tell the choice apart.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// データ変更確認
    /// </summary>
    internal class DataChangeConfirmationViewModel : PopupViewModelBase
    {
        #region variable
        private DelegateCommand? cancelCommand;
        private DelegateCommand? okCommand;
        #endregion

        #region property
        /// <summary>
        /// キャンセルコマンド
        /// </summary>
        public DelegateCommand CancelCommand
            => this.cancelCommand ?? (this.cancelCommand = new(this.OnCancelClicked, () => true));

        /// <summary>
        /// OKコマンド
        /// </summary>
        public DelegateCommand OkCommand 
            => this.okCommand ?? (this.okCommand = new(() => { this.OnOkClicked(); }, () => true));
        #endregion


        #region method
        private void OnCancelClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Cancel);
        }

        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
        #endregion
    }
}
