using System;
using System.Diagnostics.Contracts;
using System.Windows.Input;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Utilities
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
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
		        // The error is logged before the throw so that the fault shows in the log, even
		        // where the command is built from XAML and the exception is lost.
		        LogHelper.Log.Error("Null action passed to RelayCommand", new ArgumentNullException("execute"));
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion // Constructors

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always run. A null result from the chained call
            // falls back to true.
            return _canExecute?.Invoke(parameter) ?? true;
        }

        /// <summary>
        /// CommandManager.RequerySuggested holds its handlers weakly, so subscribers must keep
        /// their own reference to the handler.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion // ICommand Members
    }
}
