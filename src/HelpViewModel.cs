/*
 * Backs the help control: its close command passes this view model to the callback given at
 * construction, which leaves the actual closing to the caller.
 */
using AutoWriteTechnic.Public;
using System;
using System.Windows.Input;

namespace AutoWriteTechnic.ViewModel
{
    public class HelpViewModel
    {
        private readonly Action<HelpViewModel> _close;

        public HelpViewModel(Action<HelpViewModel> close)
        {
            _close = close;
        }

        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(() => _close(this));
            }
        }
    }
}
