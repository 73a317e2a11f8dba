/*
 * One subject row under a template, keyed by TitleID with CateID; Title and CgIsReadOnly notify
 * bindings, and StateValue records a State without notifying.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace AutoWriteTechnic.Model
{
    //主题
    public class PTecTitleModel : NotificationObject
    {
        private string _title;
        /// <summary>
        /// Starts true, so the title is read-only until this is set to false.
        /// </summary>
        private bool _cgIsReadOnly = true;

        public int TitleID { get; set; }

        public int CateID { get; set; }

        public State StateValue { get; set; }

        public string Title
        {
            get { return _title; }
            set { _title = value; this.RaisePropertyChanged("Title"); }
        }

        public bool CgIsReadOnly
        {
            get { return _cgIsReadOnly; }
            set { _cgIsReadOnly = value; this.RaisePropertyChanged("CgIsReadOnly"); }
        }
    }
}
