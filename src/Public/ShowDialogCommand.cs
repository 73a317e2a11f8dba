/*
 * Opens a window chosen by type: Execute creates the window, asks beforeShow, and passes the
 * ShowDialog result with the window to afterClose, so the caller can read what was entered.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows.Input;

namespace AutoWriteTechnic.Public
{
    //参数为窗体类型：创建窗体，beforeShow 返回 true 时模态显示，关闭后调用 afterClose
    public class ShowDialogCommand : ICommand
    {
        private readonly Action<bool?, MetroWindow> _afterClose;
        private readonly Func<MetroWindow, bool?> _beforeShow;
        private readonly Func<object, bool> _canExecute;

        public ShowDialogCommand(Action<bool?, MetroWindow> afterClose, Func<MetroWindow, bool?> beforeShow, Func<object, bool> canExecute)
        {
            _afterClose = afterClose;
            _beforeShow = beforeShow;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null canExecute leaves the command always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            MetroWindow window = (MetroWindow)Activator.CreateInstance((Type)parameter);
            // False or null from beforeShow skips the dialog, but the window is created anyway and
            // left unshown; beforeShow and afterClose are called without null checks.
            if (_beforeShow(window) == true)
            {
                _afterClose(window.ShowDialog(), window);
            }
        }
    }
}
