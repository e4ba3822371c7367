/*
 * Wraps an execute delegate and an optional predicate as an ICommand. Execute checks CanExecute
 * itself, and CanExecuteChanged fires only when the owner calls RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace teldeRa.AttachmentManager.Common
{
    /// <summary>
    /// A command made of two delegates. The owner calls RaiseCanExecuteChanged when the state
    /// behind CanExecute changes.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // A call made while CanExecute returns false is skipped without an error, so the
            // action never runs against state the predicate refused.
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
