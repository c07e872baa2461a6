/*
 * Backs the analysis-finished popup with one OK command. The command is created on first access
 * and is always enabled. It asks the popup base to close with CloseReasons.Ok.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// 解析完了確認ビューモデルクラス
    /// </summary>
    internal class AnalysisFinishConfirmationViewModel : PopupViewModelBase
    {
        #region variable
        private DelegateCommand? okCommand;
        #endregion

        #region property
        /// <summary>
        /// OKコマンド
        /// </summary>
        public DelegateCommand OkCommand 
            => this.okCommand ?? (this.okCommand = new(() => { this.OnOkClicked(); }, () => true));

        #endregion


        #region method
        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
        #endregion
    }
}
