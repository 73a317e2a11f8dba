// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no package registry serves:
// only NotificationObject, the base of the program's view models and models.
using System.ComponentModel;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
