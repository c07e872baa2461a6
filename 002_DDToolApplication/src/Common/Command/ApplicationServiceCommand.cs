/*
 * Wraps delegates as commands for the layers above: Execute runs the action and CanExecute asks
 * the predicate. The generic form takes an untyped parameter and passes it on only when it is a T;
 * otherwise Execute does nothing and CanExecute returns false.
 */
namespace DDTool.Application.Common.Command
{
    public class ApplicationServiceCommand
    {
        private readonly Action action;
        private readonly Func<bool> canExecute;

        public void Execute()
        {
            this.action.Invoke();
        }

        public bool CanExecute()
        {
            return this.canExecute.Invoke();
        }

        public ApplicationServiceCommand(Action action, Func<bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }
    }

    public class ApplicationServiceCommand<T>
    {
        private readonly Action<T> action;
        private readonly Func<T, bool> canExecute;

        public void Execute(object parameter)
        {
            // A null parameter fails the is-check, so null never reaches the delegates, even when
            // T is a reference type.
            if (parameter is T)
            {
                var convertedParameter = (T)parameter;
                this.action.Invoke(convertedParameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (parameter is T)
            {
                var convertedParameter = (T)parameter;
                return this.canExecute.Invoke(convertedParameter);
            }

            return false;
        }

        public ApplicationServiceCommand(Action<T> action, Func<T, bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }
    }
}
