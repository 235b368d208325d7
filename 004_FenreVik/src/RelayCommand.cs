/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF command. Change notices
 * go through CommandManager, which makes WPF check the command again on its own input events.
 */
namespace FenreVik
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Input;

    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Required. The constructor rejects null.
        /// </summary>
        private readonly Action<object> _execute;

        /// <summary>
        /// May be null, in which case the command is always enabled.
        /// </summary>
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
            this._canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // Execute does not check this result. Disabling is left to the bound control.
            return this._canExecute == null || this._canExecute(parameter);
        }

        /// <summary>
        /// The command never raises this event itself. Subscribers are passed to
        /// CommandManager.RequerySuggested.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Performs the actions of a command.
        /// </summary>
        /// <param name="parameter">
        /// The object being executed.
        /// </param>
        public void Execute(object parameter)
        {
            this._execute(parameter);
        }
    }
}
