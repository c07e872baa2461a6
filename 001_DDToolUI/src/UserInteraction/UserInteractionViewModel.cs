/*
 * Backs one popup that notifies, waits, asks yes or no, or asks for text input. Each constructor
 * stores the callbacks for one of these kinds and creates only the commands that kind uses, so the
 * other command properties stay null. The For* flags are worked out from which fields are set, and
 * the view can use them to pick its layout. Every button first asks for the popup to close and
 * then runs its callback; a null callback only closes the popup.
 */
using System;
using DDTool.Application.UserInteraction;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.UserInteraction
{
    internal class UserInteractionViewModel : PopupViewModelBase
    {
        public string Title { get; }
        public string Message { get; }
        /// <summary>
        /// Notify is whatever is left: for example, the notify constructor sets only okAction, so
        /// ForAsk is false and ForNotify is true.
        /// </summary>
        public bool ForNotify { get { return !this.ForWait && !this.ForAsk && !this.ForRequestForInput; } }
        public bool ForWait { get; }
        /// <summary>
        /// True only when both callbacks are set and no input info is given, which happens only
        /// through the yes/no constructor.
        /// </summary>
        public bool ForAsk { get { return InputTextInfo == null && okAction != null && cancelAction != null; } }
        public bool ForRequestForInput { get { return InputTextInfo != null; } }

        public string NameOfInput { get; }
        public InputTextInfo InputTextInfo { get; }
        private string input = string.Empty;
        public string Input 
        {
            get { return input; }
            set { SetProperty(ref input, value); }
        }

        public DelegateCommand OkCommand { get; }
        public DelegateCommand<string> OkCommandWithInput { get; }
        public DelegateCommand CancelCommand { get; }

        private readonly Action okAction;
        private readonly Action<string> okActionWithInput;
        private readonly Func<string, bool> canOk;
        private readonly Action cancelAction;


        public UserInteractionViewModel(string title, string message, Action okAction = null)
        {
            this.Title = title;
            this.Message = message;
            this.okAction = okAction;

            ///
            /// OKボタンのコマンド
            ///
            OkCommand = new DelegateCommand(
           () =>
           {
               OnOkClicked();
           },
           () =>
           {
               return true;
           });
        }

        /// <summary>
        /// forWait sets ForWait; only CancelCommand is created here.
        /// </summary>
        public UserInteractionViewModel(string title, string message, Action cancelAction, bool forWait)
        {
            this.Title = title;
            this.Message = message;
            this.ForWait = forWait;
            this.cancelAction = cancelAction;

            ///
            /// Cancelボタンのコマンド
            ///
            CancelCommand = new DelegateCommand(
           () =>
           {
               OnCancelClicked();
           },
           () =>
           {
               return true;
           });
        }

        /// <summary>
        /// Yes goes to okAction and No goes to cancelAction, so the existing OK and Cancel paths
        /// are used again.
        /// </summary>
        public UserInteractionViewModel(string title, string message, Action yesAction, Action noAction)
        {
            this.Title = title;
            this.Message = message;
            this.okAction = yesAction;
            this.cancelAction = noAction;

            ///
            /// Okボタンのコマンド
            /// (実質 、Yes用のコマンドだが、Okボタンについては処理を変えないので、流用した）
            ///
            OkCommand = new DelegateCommand(
           () =>
           {
               OnOkClicked();
           },
           () =>
           {
               return true;
           });

            ///
            /// Cancelボタンのコマンド
            /// (実質 、No用のコマンドだが、Cancelボタンについては処理を変えないので、流用した）
            ///
            CancelCommand = new DelegateCommand(
           () =>
           {
               OnCancelClicked();
           },
           () =>
           {
               return true;
           });
        }

        /// <summary>
        /// inputTextInfo must not be null, because its Name is read here. canOk must be set before
        /// the OK command's state is queried.
        /// </summary>
        public UserInteractionViewModel(string title, string message, InputTextInfo inputTextInfo, Func<string, bool> canOk, Action<string> okAction, Action cancelAction = null)
        {
            this.Title = title;
            this.Message = message;
            this.NameOfInput = inputTextInfo.Name;
            this.InputTextInfo = inputTextInfo;

            this.canOk = canOk;
            this.okActionWithInput = okAction;
            this.cancelAction = cancelAction;

            ///
            /// OKボタンのコマンド(入力チェック時）
            ///
            OkCommandWithInput = new DelegateCommand<string>(
           (input) =>
           {
               OnOkClickedWithInput(input);
           },
           (input) =>
           {
               // Checks the text passed as the command parameter, not the Input property; the same
               // text goes to the OK callback.
               return this.canOk(input);
           });

            ///
            /// Cancelボタンのコマンド
            ///
            CancelCommand = new DelegateCommand(
           () =>
           {
               OnCancelClicked();
           },
           () =>
           {
               return true;
           });
        }

        private void OnOkClicked()
        {
            // The close reason is raised first, and the callback runs after it.
            RaiseCloseRequest(CloseReasons.Ok);
            okAction?.Invoke();
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest(CloseReasons.Cancel);
            cancelAction?.Invoke();
        }

        private void OnOkClickedWithInput(string input)
        {
            RaiseCloseRequest(CloseReasons.Ok);
            okActionWithInput?.Invoke(input);
        }
    }
}
