using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoWriteTechnic.Public
{
    //参数为控件类型：创建控件并交给 show
    public class ShowControlCommand : ICommand
    {
        private readonly Action<UserControl> _show;

        public ShowControlCommand(Action<UserControl> show)
        {
            _show = show;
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
            _show((UserControl)Activator.CreateInstance((Type)parameter));
        }
    }
}
