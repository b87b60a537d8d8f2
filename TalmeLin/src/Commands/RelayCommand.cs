/*
 * Adapts delegates to WPF's ICommand so view models can bind controls to lambdas. Both classes
 * forward CanExecuteChanged to CommandManager.RequerySuggested, so WPF decides when bound controls
 * re-check CanExecute, and nothing here raises the event itself.
 */
using System;
using System.Windows.Input;

namespace TalmeLin.Commands
{
    /// <summary>
    /// Command that runs an action, optionally gated by a predicate; WPF re-queries CanExecute
    /// through the CommandManager.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected up front, so Execute never has to check for it.
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }

    /// <summary>
    /// Command whose parameter is cast to T before the action runs; it can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The cast throws InvalidCastException for a parameter of another type, and a null
            // parameter fails when T is a value type.
            execute((T)parameter);
        }
    }
}
