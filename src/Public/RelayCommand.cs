/*
 * Commands that run a delegate and are always enabled; re-query notices come from
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace AutoWriteTechnic.Public
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute) : base(parameter => execute())
        {
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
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
            // The parameter is cast to T: a wrong type throws InvalidCastException, and null
            // throws when T is a value type; the non-generic form ignores the parameter.
            _execute((T)parameter);
        }
    }
}
