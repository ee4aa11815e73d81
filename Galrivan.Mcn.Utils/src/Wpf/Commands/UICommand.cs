using System;
using System.Windows.Input;

namespace Galrivan.Mcn.Utils.Wpf.Commands
{
    /// <summary>
    /// Command of a view model: runs an action when the view asks, if the optional condition
    /// allows it. WPF asks the condition again whenever the user interface changes.
    /// </summary>
    public class UICommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;
        private EventHandler canExecuteChanged;

        /// <param name="execute">The action run by the command</param>
        /// <param name="canExecute">Whether the command may run; always when null</param>
        public UICommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add
            {
                canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        /// <summary>
        /// Runs the action when the condition allows it.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(parameter);
            }
        }

        /// <summary>
        /// Tells the view to ask the condition again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = canExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
