/*
 * Wraps an execute action and a can-execute predicate as a WPF ICommand. Each method passes the
 * command parameter straight to its delegate. Neither delegate is checked for null, so a null one
 * fails only when WPF first calls it.
 */
using System;
using System.Windows.Input;

namespace Wix.Jallavex.Setup.UI.Classes
{
    /// <summary>
    /// Command built from two delegates; WPF asks again whether it can execute whenever its
    /// command manager suggests a requery.
    /// </summary>
    public class BaseCommand : ICommand
    {
        #region [================= Fields =================]

        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecuteAction;

        #endregion

        #region [================= Constructors =================]

        public BaseCommand(Action<object> executeAction, Func<object, bool> canExecuteAction)
        {
            _executeAction = executeAction;
            _canExecuteAction = canExecuteAction;
        }

        #endregion

        #region [================= Public Methods =================]

        /// <summary>
        /// Subscriptions go straight to the static CommandManager event, so this class never raises
        /// CanExecuteChanged itself. WPF raises it after input and focus changes, or when
        /// CommandManager.InvalidateRequerySuggested is called.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteAction(parameter);
        }

        public void Execute(object parameter)
        {
            _executeAction(parameter);
        }

        #endregion
    }
}
