/*
 * ICommand implementations that delegate to the view model: the action runs on Execute and the
 * optional predicate answers CanExecute. InvalidateCommand asks WPF to query CanExecute again.
 */
using System.Windows.Input;

namespace DDTool.UI.Common.Binding
{
    public class DelegateCommand : ICommand
    {
        private readonly Action action;
        private readonly Func<bool>? canExecute;

        /// <summary>
        /// Handlers go straight to CommandManager.RequerySuggested. WPF therefore asks CanExecute
        /// again on its own input and focus changes, not only after InvalidateCommand.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public DelegateCommand(Action action, Func<bool>? canExecute = null)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate given, the command can always run.
        /// </summary>
        public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;

        public void Execute(object? parameter) => action.Invoke();

        /// <summary>
        /// InvalidateRequerySuggested makes WPF re-query every command, not only this one.
        /// </summary>
        public void InvalidateCommand() => CommandManager.InvalidateRequerySuggested();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> action;
        private readonly Func<T, bool>? canExecute;

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public DelegateCommand(Action<T> action, Func<T, bool>? canExecute = null)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// A parameter that is not a T, including null when T is a reference type, disables the
        /// command even when no predicate is given.
        /// </summary>
        public bool CanExecute(object? parameter) => parameter is T value ? canExecute?.Invoke(value) ?? true : false;

        public void Execute(object? parameter)
        {
            // Execute ignores a parameter that is not a T, matching CanExecute returning false for
            // it.
            if (parameter is T value) action.Invoke(value);
        }

        public void InvalidateCommand() => CommandManager.InvalidateRequerySuggested();
    }
}
