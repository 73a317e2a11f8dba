/*
 * One requirement row, identified by DetailID together with TitleID and CateID; Content, UseOrder
 * and OriIsReadOnly raise PropertyChanged for bindings, while the ids and UseOrderState do not.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace AutoWriteTechnic.Model
{
    //技术要求
    public class PTecDetailModel : NotificationObject
    {
        private string _content;
        private int _useOrder;
        /// <summary>
        /// True by default, so a requirement's text starts read-only until code sets this to false.
        /// </summary>
        private bool _oriIsReadOnly = true;

        public int DetailID { get; set; }

        public int TitleID { get; set; }

        public int CateID { get; set; }

        //使用次数已改，关闭时保存
        public bool UseOrderState { get; set; }

        public string Content
        {
            get { return _content; }
            set { _content = value; this.RaisePropertyChanged("Content"); }
        }

        public int UseOrder
        {
            get { return _useOrder; }
            set { _useOrder = value; this.RaisePropertyChanged("UseOrder"); }
        }

        public bool OriIsReadOnly
        {
            get { return _oriIsReadOnly; }
            set { _oriIsReadOnly = value; this.RaisePropertyChanged("OriIsReadOnly"); }
        }
    }
}
