/*
 * Holds the data of the pick window: the subjects to choose from, the picked text and the chosen
 * id, each raising PropertyChanged when it is replaced.
 */
using AutoWriteTechnic.Model;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace AutoWriteTechnic.ViewModel
{
    //提取窗体：选择存入的主题，可修改提取的内容
    public class PickDispalyViewModelcs : NotificationObject
    {
        /// <summary>
        /// Starts as an empty collection, so bindings and Add calls work before any assignment;
        /// items added later notify through the collection itself, not through PickRequired.
        /// </summary>
        private ObservableCollection<PTecTitleModel> _pickRequired = new ObservableCollection<PTecTitleModel>();
        private string _pickContent;
        private int _pickSelectedID;

        public ObservableCollection<PTecTitleModel> PickRequired
        {
            get { return _pickRequired; }
            set { _pickRequired = value; this.RaisePropertyChanged("PickRequired"); }
        }

        public string PickContent
        {
            get { return _pickContent; }
            set { _pickContent = value; this.RaisePropertyChanged("PickContent"); }
        }

        public int PickSelectedID
        {
            get { return _pickSelectedID; }
            set { _pickSelectedID = value; this.RaisePropertyChanged("PickSelectedID"); }
        }
    }
}
