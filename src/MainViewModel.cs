/*
 * Keeps a library of text requirements in an SQLite file, lets the user build a selection of them
 * into one multi-line Article string, and places that string as a note in the active SolidWorks
 * drawing. FillCategory loads every category, title and detail into CategoryList, ALLSubject and
 * ALLDetail. FillSubject and FillDetail then rebuild the bound collections OriRequired and
 * OriDetailRequired by filtering those lists on CurCateID and CategoryID. Because of that, each
 * command that adds or removes rows updates the in-memory lists and the database itself. Article
 * is edited by splitting on CRLF, renumbering or swapping lines, and joining again with Recombine.
 * Font height, characters per row and row spacing are kept in the exe's appSettings, and
 * InsertCmdAction rereads them each time a note is inserted. The inserted note follows the pointer
 * through SolidWorks mouse callbacks until a left click unhooks them.
 */
using AutoWriteTechnic.Model;
using AutoWriteTechnic.Public;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MD_SW_ConnectSW;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace AutoWriteTechnic.ViewModel
{
    /// <summary>
    /// Derives from Prism's NotificationObject, so every setter below raises change notification by
    /// a literal name. That name has to match the property name exactly, or bound controls will not
    /// refresh.
    /// </summary>
    public class MainViewModel : NotificationObject
    {
        /// <summary>
        /// Full path to the SQLite database: the executable folder plus SQLConst.DBNAME, set once
        /// in the constructor. Every sqlite call passes it.
        /// </summary>
        private readonly string
            dbSource;

        /// <summary>
        /// Shared SQLite helper returned by SQLiteSingleton.GetInstance. Every select, insert,
        /// update and delete in this class goes through it with dbSource as the target.
        /// </summary>
        private SQLiteSingleton sqlite;
        /// <summary>
        /// Receives the highest detail id that AddOriTitle reads from the database. After that
        /// command's pre-increment, it holds the id of the detail just inserted.
        /// </summary>
        private int maxPtec;
        /// <summary>
        /// The executable's own configuration, opened when the instance is created. GetAppConfig
        /// and UpdateAppConfig both read and save appSettings through this single object.
        /// </summary>
        private Configuration _config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        private int uid;

        /// <summary>
        /// Win32 SetFocus. A WPF Popup hosts its content in a separate window, so keyboard focus is
        /// given to that window's handle right after a popup is opened.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// View, mouse, math utility and view transform are captured by InsertCmdAction, so that
        /// the mouse callbacks, which run later, can convert pointer positions into sheet
        /// positions.
        /// </summary>
        private object view;
        private object mouse;
        private object mathUtility;
        private object viewform;
        /// <summary>
        /// Annotation of the note being placed. MouseMove moves it only while it is non-null, and
        /// MouseLBtnDown sets it to null to end placement.
        /// </summary>
        private Annotation ann;

        /// <summary>
        /// Every title row of every category, each tagged with CateID. FillSubject filters it by
        /// CurCateID into OriRequired, so title adds and deletes elsewhere touch both this list and
        /// OriRequired.
        /// </summary>
        public List<PTecTitleModel> ALLSubject { get; private set; } = new List<PTecTitleModel>();

        private ObservableCollection<PTecTitleModel> _oriRequired =
            new ObservableCollection<PTecTitleModel>();

        private ObservableCollection<PTecDetailModel> _oriDetailRequired =
            new ObservableCollection<PTecDetailModel>();

        /// <summary>
        /// Backing collection for SelDetailRequired. The constructor also publishes this same
        /// instance through the static StaticDetailRequired.
        /// </summary>
        private ObservableCollection<SelDetailModel> _selDetailRequired =
            new ObservableCollection<SelDetailModel>();

        /// <summary>
        /// Every detail row of every category, tagged with CateID and TitleID. OriDetailRequired,
        /// SearchList and SearchCommand's results are filtered from it. ClosingCommand writes back
        /// the use counts of the entries flagged UseOrderState.
        /// </summary>
        public List<PTecDetailModel> ALLDetail { get; private set; } = new List<PTecDetailModel>();

        /// <summary>
        /// Despite its name, FillDetail, AddOriTitle and DeleteCmdAction compare this value with a
        /// detail's TitleID. It therefore selects the current title within the category held in
        /// _curCateID.
        /// </summary>
        private int _categoryID;
        private bool _isRowNum;
        /// <summary>
        /// _swMargin, _swFontHigh and _swFontNum mirror the RowSpace, FontHigh and RowFontNum
        /// settings. BtnSetCommand loads them from the config file and PPSetOKCommand saves them
        /// back.
        /// </summary>
        private int _swMargin = 3;
        private int _swFontHigh = 12;
        private int _swFontNum;
        private bool _isPPSetOpen;
        private bool _isPPCategory;

        /// <summary>
        /// Title currently picked in the title-editing popup. PpcgEditCommand and PpcgDeleteCommand
        /// act on it and do nothing while it is null.
        /// </summary>
        private PTecTitleModel _ppcgSelectedItem;

        /// <summary>
        /// Titles recorded by PPCgTxtDoubleClick, each added only once. PpcgOKCommand walks this
        /// list, acts on each entry's StateValue, and then clears it.
        /// </summary>
        private ObservableCollection<PTecTitleModel> _ppcgChanged =
            new ObservableCollection<PTecTitleModel>();

        private string _ppcgText;
        private string _headTitle = "技术要求";
        public string PickTootip { get; private set; } = $"提取SolidWorks工程图上的现有技术要求，然后保存！{Environment.NewLine}在SolidWorks中打开图纸文件，选中图纸上的技术要求， 单击此按钮提取！";

        private ObservableCollection<PTecCategory> _categoryList =
            new ObservableCollection<PTecCategory>();

        /// <summary>
        /// Id of the category in view. FillSubject, FillDetail, the search commands and every
        /// insert use it as the CateID value.
        /// </summary>
        private int _curCateID;
        private int _subSelectedIndex;
        private int _cgSelectedIdx;
        private bool _isPPSearch;

        /// <summary>
        /// Up to eight suggestion rows shown while typing. TextChangedCommand rebuilds it on each
        /// change.
        /// </summary>
        private ObservableCollection<PTecDetailModel> _searchList =
            new ObservableCollection<PTecDetailModel>();

        private string _searchText = string.Empty;
        private PTecDetailModel _pplvSelectedItem;
        private bool _isCtrlPress;

        private List<PTecDetailModel> _multiSelectedList =
            new List<PTecDetailModel>();

        /// <summary>
        /// Entries chosen on the right-hand side. LeftCommand moves each of them back into the
        /// detail lists and then empties it.
        /// </summary>
        private List<SelDetailModel> _multiRightList =
            new List<SelDetailModel>();
        private ItemsControl _targetParent;
        /// <summary>
        /// The assembled text. Its lines are separated by CRLF, and every editing command splits
        /// and rejoins on exactly that sequence.
        /// </summary>
        private string _article;

        /// <summary>
        /// Only builds the database path and publishes the selected list. No data is read until
        /// LoadCommand runs.
        /// </summary>
        public MainViewModel()
        {
            dbSource = OtherConst.EXEPATH + SQLConst.DBNAME;
            sqlite = SQLiteSingleton.GetInstance();

            // StaticDetailRequired is assigned only here. It keeps pointing at the collection that
            // existed at construction, even if SelDetailRequired is later given a new one, and at
            // the instance built last.
            StaticDetailRequired = SelDetailRequired;
        }

        /// <summary>
        /// Titles of the current category. FillSubject replaces the collection as a whole, so bound
        /// controls receive a new collection rather than item-level changes.
        /// </summary>
        public ObservableCollection<PTecTitleModel> OriRequired
        {
            get { return _oriRequired; }
            set { _oriRequired = value; this.RaisePropertyChanged("OriRequired"); }
        }

        public int CategoryID
        {
            get { return _categoryID; }
            set
            {
                _categoryID = value;
                this.RaisePropertyChanged("CategoryID");
            }
        }

        /// <summary>
        /// Details of the current title, highest UseOrder first. Several commands replace it with a
        /// freshly sorted copy instead of editing it in place, which restores the order after
        /// counts change.
        /// </summary>
        public ObservableCollection<PTecDetailModel> OriDetailRequired
        {
            get { return _oriDetailRequired; }
            set { _oriDetailRequired = value; this.RaisePropertyChanged("OriDetailRequired"); }
        }

        public bool IsRowNum
        {
            get { return _isRowNum; }
            set { _isRowNum = value; this.RaisePropertyChanged("IsRowNum"); }
        }

        public static ObservableCollection<SelDetailModel> StaticDetailRequired { get; private set; }

        public ObservableCollection<SelDetailModel> SelDetailRequired
        {
            get { return _selDetailRequired; }
            set { _selDetailRequired = value; this.RaisePropertyChanged("SelDetailRequired"); }
        }

        /// <summary>
        /// Set by OriGotFocusCommand. Its setter raises no change notification, so bindings to it
        /// do not refresh.
        /// </summary>
        public PTecDetailModel OriSelectedItem { get; private set; }

        /// <summary>
        /// Set by SelGotFocusCommand and read by SelEditCommand. Like OriSelectedItem, it raises no
        /// change notification.
        /// </summary>
        public SelDetailModel SelSelectedItem { get; private set; }

        /// <summary>
        /// Starts at 3 and is overwritten from RowSpace when BtnSetCommand opens the settings
        /// popup. InsertCmdAction divides the stored value by 1000 to get the note's line spacing.
        /// </summary>
        public int SWMargin
        {
            get { return _swMargin; }
            set { _swMargin = value; this.RaisePropertyChanged("SWMargin"); }
        }

        /// <summary>
        /// Starts at 12 and is saved as FontHigh, which InsertCmdAction applies as the note's
        /// character height in points.
        /// </summary>
        public int SWFontHigh
        {
            get { return _swFontHigh; }
            set { _swFontHigh = value; this.RaisePropertyChanged("SWFontHigh"); }
        }

        /// <summary>
        /// Saved as RowFontNum, the width budget that CutUnicodeString uses to wrap each line of a
        /// note.
        /// </summary>
        public int SWFontNum
        {
            get { return _swFontNum; }
            set { _swFontNum = value; this.RaisePropertyChanged("SWFontNum"); }
        }

        /// <summary>
        /// The settings popup is open while this is true. PPSetOKCommand sets it false once the
        /// three values are saved.
        /// </summary>
        public bool IsPPSetOpen
        {
            get { return _isPPSetOpen; }
            set { _isPPSetOpen = value; this.RaisePropertyChanged("IsPPSetOpen"); }
        }

        /// <summary>
        /// True while the title-editing popup is open. PpcgOKCommand sets it false after applying
        /// the recorded changes.
        /// </summary>
        public bool IsPPCategory
        {
            get { return _isPPCategory; }
            set { _isPPCategory = value; this.RaisePropertyChanged("IsPPCategory"); }
        }

        public PTecTitleModel PPcgSelectedItem
        {
            get { return _ppcgSelectedItem; }
            set { _ppcgSelectedItem = value; this.RaisePropertyChanged("PPcgSelectedItem"); }
        }

        /// <summary>
        /// Text for a new title. PPcgAddCommand takes the title from this property; the command's
        /// argument only decides whether anything is added.
        /// </summary>
        public string PPcgText
        {
            get { return _ppcgText; }
            set { _ppcgText = value; this.RaisePropertyChanged("PPcgText"); }
        }

        public ObservableCollection<PTecTitleModel> PPcgChanged
        {
            get { return _ppcgChanged; }
            set { _ppcgChanged = value; this.RaisePropertyChanged("PPcgChanged"); }
        }

        /// <summary>
        /// First line of every inserted note; the wrapped Article lines follow it.
        /// </summary>
        public string HeadTitle
        {
            get { return _headTitle; }
            set { _headTitle = value; this.RaisePropertyChanged("HeadTitle"); }
        }

        public int CurCateID
        {
            get { return _curCateID; }
            set
            {
                _curCateID = value;
                RaisePropertyChanged("CurCateID");
            }
        }

        /// <summary>
        /// All categories read from the database. ImportCommand appends to it and DelCateCommand
        /// removes from it, alongside their database changes.
        /// </summary>
        public ObservableCollection<PTecCategory> CategoryList
        {
            get { return _categoryList; }
            set { _categoryList = value; this.RaisePropertyChanged("CategoryList"); }
        }

        /// <summary>
        /// FillSubject resets it to 0 each time the title list is rebuilt, including when the new
        /// list is empty.
        /// </summary>
        public int SubSelectedIndex
        {
            get { return _subSelectedIndex; }
            set { _subSelectedIndex = value; this.RaisePropertyChanged("SubSelectedIndex"); }
        }

        /// <summary>
        /// Index into CategoryList. ImportCommand sets it to the new last entry. DelCateCommand
        /// sets it to 0, or to -1 when no category remains.
        /// </summary>
        public int CgSelectedIdx
        {
            get { return _cgSelectedIdx; }
            set { _cgSelectedIdx = value; this.RaisePropertyChanged("CgSelectedIdx"); }
        }

        /// <summary>
        /// Window used as owner for every message dialog and for the pick window. It must be
        /// assigned before any command that shows a message runs, since those pass it straight to
        /// DialogManager or its Dispatcher.
        /// </summary>
        public MetroWindow MetroWin { get; set; }

        /// <summary>
        /// Shows the suggestion popup. TextChangedCommand sets it true on every text change, and
        /// PPLvDoubleClickCommand sets it false after a suggestion is chosen.
        /// </summary>
        public bool IsPPSearch
        {
            get { return _isPPSearch; }
            set { _isPPSearch = value; this.RaisePropertyChanged("IsPPSearch"); }
        }

        public ObservableCollection<PTecDetailModel> SearchList
        {
            get { return _searchList; }
            set { _searchList = value; this.RaisePropertyChanged("SearchList"); }
        }

        /// <summary>
        /// Shared by the suggestion box and AddOriTitle. AddOriTitle saves this text as a new
        /// detail and then resets it to an empty string rather than null.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { _searchText = value; this.RaisePropertyChanged("SearchText"); }
        }

        public PTecDetailModel PPLvSelectedItem
        {
            get { return _pplvSelectedItem; }
            set { _pplvSelectedItem = value; this.RaisePropertyChanged("PPLvSelectedItem"); }
        }

        public bool IsCtrlPress
        {
            get { return _isCtrlPress; }
            set { _isCtrlPress = value; this.RaisePropertyChanged("IsCtrlPress"); }
        }

        public List<PTecDetailModel> MultiSelectedList
        {
            get { return _multiSelectedList; }
            set { _multiSelectedList = value; this.RaisePropertyChanged("MultiSelectedList"); }
        }

        public ItemsControl TargetParent
        {
            get { return _targetParent; }
            set { _targetParent = value; this.RaisePropertyChanged("TargetParent"); }
        }

        public List<SelDetailModel> MultiRightList
        {
            get { return _multiRightList; }
            set { _multiRightList = value; this.RaisePropertyChanged("MultiRightList"); }
        }

        /// <summary>
        /// Each command that reassigns Article refreshes the bound text box through this setter.
        /// Move splits this string and indexes it with the text box's line numbers, so the two line
        /// sequences have to correspond.
        /// </summary>
        public string Article
        {
            get { return _article; }
            set { _article = value; RaisePropertyChanged("Article"); }
        }

        /// <summary>
        /// The order matters. FillCategory first fills CategoryList, ALLSubject and ALLDetail from
        /// the database; only then can FillSubject and FillDetail filter those lists.
        /// </summary>
        public ICommand LoadCommand
        {
            get
            {
                // Each read of a command property builds a new RelayCommand. The commands
                // therefore carry no state of their own between runs, only what the view model's
                // fields hold.
                return new RelayCommand(() =>
                {
                    //分类
                    this.FillCategory();

                    //父节点
                    this.FillSubject();

                    this.FillDetail();
                });
            }
        }

        /// <summary>
        /// IsRowNum is set before ShowNum because NumDel reads it to choose between adding and
        /// stripping the number prefixes.
        /// </summary>
        public ICommand AddRowNumCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsRowNum = true;
                    ShowNum();
                });
            }
        }

        /// <summary>
        /// Same path as AddRowNumCommand with IsRowNum false, so ShowNum strips any number prefixes
        /// already present.
        /// </summary>
        public ICommand RemoveRowNumCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsRowNum = false;
                    ShowNum();
                });
            }
        }

        /// <summary>
        /// FillDetail reads CategoryID when the command runs. It shows the details of whichever
        /// title id CategoryID holds at that moment.
        /// </summary>
        public ICommand SelectedChanged
        {
            get
            {
                return new RelayCommand(() =>
                {
                    FillDetail();
                });
            }
        }

        /// <summary>
        /// Saves SearchText as a new detail under the current title and category. Null or empty
        /// text ends the command with no change.
        /// </summary>
        public ICommand AddOriTitle
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (string.IsNullOrEmpty(SearchText))
                    {
                        return;
                    }

                    // Asks the database for the highest detail id for this title and category. A
                    // NULL result, as for a title with no details yet, counts as 0, so the first
                    // new id is 1.
                    DataTable dt = sqlite.SelectData(dbSource, string.Format(SQLConst.SQL_SELECT_MAXIDPTEC, this.CategoryID, this.CurCateID)).Tables[0];
                    maxPtec = (dt.Rows[0][0] == DBNull.Value) ? 0 : Convert.ToInt32(dt.Rows[0][0]);

                    // The pre-increment stores the next id in maxPtec before it is used. For
                    // example, a maximum of 4 inserts id 5, and the model built below also gets 5.
                    this.sqlite.InsertData(this.dbSource,
                       SQLConst.SQL_INSERT_PTEC, ++maxPtec, this.CategoryID, this.SearchText, this.CurCateID);

                    PTecDetailModel ptdm = new PTecDetailModel()
                    {
                        DetailID = maxPtec,
                        TitleID = this.CategoryID,
                        Content = this.SearchText,
                        CateID = this.CurCateID
                    };

                    // The model goes into both the visible list and ALLDetail, so a later refilter
                    // still finds it. It is appended at the end rather than placed by UseOrder.
                    this.OriDetailRequired.Add(ptdm);
                    this.ALLDetail.Add(ptdm);
                    this.SearchText = string.Empty;
                });
            }
        }

        public ICommand TxtDoubleClick
        {
            get
            {
                return new RelayCommand<PTecDetailModel>((ptdm) =>
                {
                    ptdm.OriIsReadOnly = false;
                });
            }
        }

        public ICommand TxtLostFocus
        {
            get
            {
                return new RelayCommand<PTecDetailModel>((ptdm) =>
                {
                    // Locks the text again and writes Content back, keyed by DetailID, TitleID and
                    // CateID. Those three values are the key this class passes in every detail
                    // update and delete.
                    ptdm.OriIsReadOnly = true;
                    //保存
                    this.sqlite.UpdateData(this.dbSource, SQLConst.SQL_UPDATE_PTEC_CONTENT, ptdm.Content, ptdm.DetailID, ptdm.TitleID, ptdm.CateID);
                });
            }
        }

        public ICommand CellEditEndingCommand
        {
            get
            {
                // Grid edits can change both Content and UseOrder, so both are written in one
                // update. A null row ends the command with no change.
                return new RelayCommand<PTecDetailModel>((obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }

                    this.sqlite.UpdateData(this.dbSource, SQLConst.SQL_UPDATE_PTEC_EDIT, obj.Content, obj.UseOrder, obj.DetailID, obj.TitleID, obj.CateID);
                });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<object>(DeleteCmdAction);
            }
        }

        /// <summary>
        /// Appends each selected detail to Article unless its text is already present. It then
        /// raises the detail's use count and writes that count to the database immediately.
        /// </summary>
        public ICommand RightCommand
        {
            get
            {
                return new RelayCommand<object>((obj) =>
                {
                    // The binding passes the grid's selected items. Anything that is not an
                    // ICollection<object> ends the command with no change.
                    ICollection<object> objs = obj as ICollection<object>;
                    if (objs == null)
                    {
                        return;
                    }

                    foreach (var item in objs)
                    {
                        // The duplicate test looks for the content followed by CRLF inside Article
                        // plus a trailing CRLF, so that the last line, which has no break of its
                        // own, still counts. For example, "A\r\nB" becomes "A\r\nB\r\n", which
                        // contains "B\r\n", so B is skipped.
                        if (item is PTecDetailModel model)
                        {
                            //防止重复
                            if ((Article + "\r\n").Contains(model.Content + "\r\n"))
                            {
                                continue;
                            }

                            // An empty or whitespace Article is replaced rather than joined, so
                            // the text never starts with a blank line.
                            Article = string.IsNullOrWhiteSpace(Article) ?
                                model.Content : Article + "\r\n" + model.Content;

                            // Unlike LeftCommand and UseOrderLostFocusCommand, which only set
                            // UseOrderState for ClosingCommand to save, the incremented count is
                            // saved here right away.
                            model.UseOrder++;
                            //次数记录
                            string sql = string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, model.UseOrder, model.DetailID, model.TitleID, model.CateID);

                            this.sqlite.UpdateData(this.dbSource, sql);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Moves each chosen right-side entry back into the detail lists as a new PTecDetailModel
        /// that copies its key fields and count. Each copy is flagged UseOrderState, so
        /// ClosingCommand saves its count.
        /// </summary>
        public ICommand LeftCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (this.MultiRightList == null)
                    {
                        return;
                    }

                    foreach (SelDetailModel sel in MultiRightList)
                    {
                        PTecDetailModel ptdm = new PTecDetailModel()
                        {
                            DetailID = sel.DetailID,
                            TitleID = sel.TitleID,
                            Content = sel.Content,
                            OriIsReadOnly = sel.OriIsReadOnly,
                            CateID = sel.CateID,
                            UseOrder = sel.UseOrder,
                            UseOrderState = true,
                        };

                        // The loop removes from SelDetailRequired but enumerates MultiRightList.
                        // These are separate collections, so the enumeration is not disturbed.
                        this.SelDetailRequired.Remove(sel);
                        this.ALLDetail.Add(ptdm);

                        // Only entries of the title now shown go into the visible list. The others
                        // reach it later from ALLDetail when FillDetail runs for their title.
                        if (ptdm.TitleID == this.CategoryID)
                        {
                            this.OriDetailRequired.Add(ptdm);
                        }
                        // The visible list is re-sorted after every moved entry by replacing the
                        // collection, keeping the highest UseOrder first.
                        this.OriDetailRequired = OriDetailRequired.OrderByDescending(x => x.UseOrder).
                            ToObservableCollection();
                    }

                    this.MultiRightList.Clear();
                });
            }
        }

        /// <summary>
        /// Uses the same duplicate rule as RightCommand, but applies it to every visible detail.
        /// The count updates are collected and sent to UpdateData as one list.
        /// </summary>
        public ICommand ALLRightCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    List<string> sqls = new List<string>();
                    foreach (PTecDetailModel ptdm in this.OriDetailRequired)
                    {
                        if ((Article + "\r\n").Contains(ptdm.Content + "\r\n"))
                        {
                            continue;
                        }

                        this.Article = string.IsNullOrWhiteSpace(Article) ? ptdm.Content : Article + "\r\n" + ptdm.Content;

                        ptdm.UseOrder++;
                        //次数记录
                        string sql = string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, ptdm.UseOrder, ptdm.DetailID, ptdm.TitleID, ptdm.CateID);

                        sqls.Add(sql);
                    }
                    // Runs even when every detail was skipped, in which case the list passed is
                    // empty.
                    this.sqlite.UpdateData(this.dbSource, sqls);
                });
            }
        }

        /// <summary>
        /// Clears only the text. Use counts that were already incremented and saved stay as they
        /// are.
        /// </summary>
        public ICommand ClsLeftCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Article = string.Empty;
                });
            }
        }

        public ICommand OriGotFocusCommand
        {
            get
            {
                return new RelayCommand<PTecDetailModel>((ptdm) =>
                {
                    if (this.OriSelectedItem != ptdm)
                    {
                        this.OriSelectedItem = ptdm;
                    }
                });
            }
        }

        public ICommand SelGotFocusCommand
        {
            get
            {
                return new RelayCommand<SelDetailModel>((sdm) =>
                {
                    if (this.SelSelectedItem != sdm)
                    {
                        this.SelSelectedItem = sdm;
                    }
                });
            }
        }

        public ICommand SelEditCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (this.SelSelectedItem == null)
                    {
                        return;
                    }

                    TxtDoubleClick.Execute(SelSelectedItem);
                });
            }
        }

        public ICommand UpCommand
        {
            get
            {
                return new RelayCommand<TextBox>((txt) =>
                {
                    // Focuses the box if needed, then has Move swap the caret's line with the one
                    // above.
                    if (!txt.IsFocused)
                    {
                        txt.Focus();
                    }
                    Move(txt, true);
                });
            }
        }

        public ICommand DownCommand
        {
            get
            {
                return new RelayCommand<TextBox>((txt) =>
                {
                    // Mirror of UpCommand: swaps the caret's line with the one below.
                    if (!txt.IsFocused)
                    {
                        txt.Focus();
                    }
                    Move(txt, false);
                });
            }
        }

        public ICommand SelLineCmd
        {
            get
            {
                // Selects the whole line holding the caret. For example, with text
                // "ab\r\ncdef\r\ng" and the caret at index 7, the line index is 1, that line
                // starts at 4, and its length of 6 includes its break, so indexes 4 through 9 are
                // selected.
                return new RelayCommand<TextBox>((textbox) =>
                {
                    // Empty text has no line to select.
                    if (string.IsNullOrEmpty(textbox.Text))
                    {
                        return;
                    }
                    int selStart = textbox.SelectionStart; //记录光标所在的字符索引
                    int lineIndex = textbox.GetLineIndexFromCharacterIndex(selStart);
                    int colIndex = textbox.GetCharacterIndexFromLineIndex(lineIndex); //从行索引中获取光标在text中的列索引
                    int selLength = textbox.GetLineLength(lineIndex);
                    textbox.Select(colIndex, selLength);
                });
            }
        }

        //[字体最小高度],[行数],[间距]
        public ICommand PPSetOKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Each call saves the whole config file, so the three values are written in
                    // three separate saves. The keys must match the ones BtnSetCommand and
                    // InsertCmdAction read.
                    UpdateAppConfig("FontHigh", SWFontHigh.ToString());
                    UpdateAppConfig("RowFontNum", SWFontNum.ToString());
                    UpdateAppConfig("RowSpace", SWMargin.ToString());

                    IsPPSetOpen = false;
                });
            }
        }

        public ICommand BtnSetCommand
        {
            get
            {
                return new RelayCommand<Popup>((pp) =>
                {
                    // Loads the three settings before opening the popup. A missing key returns
                    // null, which Convert.ToInt32 turns into 0 rather than throwing.
                    SWMargin = Convert.ToInt32(GetAppConfig("RowSpace"));
                    SWFontHigh = Convert.ToInt32(GetAppConfig("FontHigh"));
                    SWFontNum = Convert.ToInt32(GetAppConfig("RowFontNum"));

                    IsPPSetOpen = true;
                    // The popup's content sits in its own window, so focus is set on that window's
                    // handle, which GetHwnd takes from the content's HwndSource.
                    SetFocus(GetHwnd(pp));
                });
            }
        }

        public ICommand BtnCategoryCommand
        {
            get
            {
                return new RelayCommand<Popup>((pp) =>
                {
                    IsPPCategory = true;
                    SetFocus(GetHwnd(pp));
                });
            }
        }

        public ICommand PPCgTxtLostFocus
        {
            get
            {
                return new RelayCommand<PTecTitleModel>((pdm) =>
                {
                    // Only locks the text again. Edits are saved by PPcgEditCommand, or by
                    // PpcgOKCommand through PPcgChanged.
                    pdm.CgIsReadOnly = true;
                });
            }
        }

        public ICommand PPCgTxtDoubleClick
        {
            get
            {
                return new RelayCommand<PTecTitleModel>((pdm) =>
                {
                    // Marks the title as edited and records it once in PPcgChanged. Any title that
                    // passes through here ends up with StateValue Edit, even one that was just
                    // added.
                    pdm.CgIsReadOnly = false;
                    pdm.StateValue = State.Edit;

                    if (!this.PPcgChanged.Contains(pdm))
                    {
                        this.PPcgChanged.Add(pdm);
                    }
                });
            }
        }

        //子标题修改
        public ICommand PPcgEditCommand
        {
            get
            {
                return new RelayCommand<PTecTitleModel>((pdm) =>
                {
                    // Saves the title text immediately and makes it the selected title. The update
                    // receives the title id together with CurCateID.
                    this.PPcgSelectedItem = pdm;

                    this.sqlite.UpdateData(this.dbSource, SQLConst.SQL_UPDATE_PTECTITLE,
                                                   pdm.Title, pdm.TitleID, CurCateID);
                });
            }
        }

        public ICommand PpcgEditCommand
        {
            get
            {
                // Starts editing the selected title along the same path as a double-click,
                // including recording it in PPcgChanged.
                return new RelayCommand(() =>
                {
                    if (PPcgSelectedItem == null)
                    {
                        return;
                    }

                    this.PPCgTxtDoubleClick.Execute(this.PPcgSelectedItem);
                });
            }
        }

        public ICommand PpcgDeleteCommand
        {
            get
            {
                // Removes the selected title and all its details from memory and the database,
                // then from the visible title list. OriDetailRequired is not refilled here.
                return new RelayCommand(() =>
                {
                    if (PPcgSelectedItem == null)
                    {
                        return;
                    }

                    // Both in-memory lists are filtered on CateID as well as TitleID, because
                    // title ids repeat across categories. ImportCommand, for one, numbers titles
                    // from 0 in every new category.
                    this.ALLSubject.RemoveAll(x => x.CateID == CurCateID && x.TitleID == PPcgSelectedItem.TitleID);
                    this.ALLDetail.RemoveAll(x => x.CateID == CurCateID && x.TitleID == PPcgSelectedItem.TitleID);
                    this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTECTITLE_ID, PPcgSelectedItem.TitleID
                        , PPcgSelectedItem.Title, CurCateID));

                    // A second statement runs with the category id and title id after the one
                    // keyed on title id, title text and category.
                    this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTEC_TITLE, CurCateID, PPcgSelectedItem.TitleID));

                    this.OriRequired.Remove(PPcgSelectedItem);
                });
            }
        }

        public ICommand PPcgAddCommand
        {
            get
            {
                // Adds a title with the next id in the current category: the highest TitleID in
                // OriRequired plus one, or 0 when the list is empty. For example, ids 0, 1 and 4
                // give 5.
                return new RelayCommand<string>((txt) =>
                {
                    if (string.IsNullOrEmpty(txt))
                    {
                        return;
                    }
                    int maxTitle = this.OriRequired.Count > 0 ? this.OriRequired.Select(x => x.TitleID).Max() + 1 : 0;
                    PTecTitleModel ptm = new PTecTitleModel() { Title = PPcgText, TitleID = maxTitle, StateValue = State.ADD, CateID = CurCateID };
                    this.OriRequired.Add(ptm);

                    this.ALLSubject.Add(ptm);
                    // The row is inserted here even though StateValue is ADD. PpcgOKCommand only
                    // sees titles recorded by PPCgTxtDoubleClick, which sets StateValue to Edit,
                    // so this row is not inserted a second time.
                    this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTECTITLE,
                                                   ptm.TitleID, ptm.Title, CurCateID);
                });
            }
        }

        public ICommand PpcgOKCommand
        {
            get
            {
                // Acts on each recorded title by its StateValue, then closes the popup and clears
                // the record. Init and any other state are passed over.
                return new RelayCommand(() =>
                {
                    foreach (PTecTitleModel item in this.PPcgChanged)
                    {
                        switch (item.StateValue)
                        {
                            case State.Init:
                                break;

                            case State.ADD:
                                this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTECTITLE,
                                                             item.TitleID, item.Title, CurCateID);
                                break;

                            case State.Edit:
                                this.sqlite.UpdateData(this.dbSource, SQLConst.SQL_UPDATE_PTECTITLE,
                                                               item.Title, item.TitleID, CurCateID);
                                break;

                            // Two statements run: the first keyed on title id, title text and
                            // category, the second on category and title id.
                            case State.Delete:
                                this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTECTITLE_ID,
                                                               item.TitleID, item.Title, CurCateID));

                                this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTEC_TITLE, CurCateID, item.TitleID));
                                break;

                            default:
                                break;
                        }
                    }

                    IsPPCategory = false;
                    this.PPcgChanged.Clear();
                });
            }
        }

        public ICommand InsertTecCommand
        {
            get
            {
                return new RelayCommand(InsertCmdAction);
            }
        }

        public ICommand PickCommand
        {
            get
            {
                // Of the two delegates passed to ShowDialogCommand, the first handles the pick
                // window's result. The second prepares that window from the drawing's selected
                // note and returns whether it could.
                return new ShowDialogCommand((DialogResult, pickDisplay) =>
                   {
                       // Only an accepted dialog saves anything; any other result leaves the data
                       // untouched.
                       if (DialogResult == true)
                       {
                           //组合一个函数
                           Func<string, int, int, ObservableCollection<PTecDetailModel>> insertDetails = (text, titleid, detailid) =>
                                 {
                                     // Blank lines of the note text are dropped. Each remaining
                                     // line becomes a detail with consecutive ids from the given
                                     // start, inserted as it is built. For example, "a\r\n\r\nb"
                                     // starting at id 3 yields a with 3 and b with 4.
                                     List<string> txts = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).Where(s => !string.IsNullOrEmpty(s)).
                                      ToList();

                                     ObservableCollection<PTecDetailModel> list = new ObservableCollection<PTecDetailModel>();
                                     foreach (string item in txts)
                                     {
                                         list.Add(new PTecDetailModel() { CateID = CurCateID, Content = item, TitleID = titleid, DetailID = detailid, UseOrderState = true });
                                         this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTEC, detailid, titleid, item, CurCateID);
                                         detailid++;
                                     }
                                     return list;
                                 };

                           PickDispalyViewModelcs pdvm = (PickDispalyViewModelcs)pickDisplay.DataContext;
                           // PickSelectedID is the title chosen in the pick window.
                           // SingleOrDefault gives null when no title has that id, which ends the
                           // handler, and throws if two titles share it.
                           PTecTitleModel pickTmp = pdvm.PickRequired.Where(x => x.TitleID == pdvm.PickSelectedID)
                                .SingleOrDefault();
                           if (pickTmp == null)
                           {
                               return;
                           }

                           // A PickADD title is the new candidate offered by the preparation
                           // delegate. Its row is inserted first, and its details are numbered
                           // from 1.
                           if (pickTmp.StateValue == State.PickADD)
                           {
                               this.sqlite.InsertData(this.dbSource,
                                  SQLConst.SQL_INSERT_PTECTITLE, pickTmp.TitleID, pickTmp.Title, pickTmp.CateID);

                               var list = insertDetails(pdvm.PickContent, pickTmp.TitleID, 1);

                               this.OriRequired.Add(pickTmp);
                               this.ALLSubject.Add(pickTmp);


                               // The picked lines join the visible list only when it already holds
                               // at least one detail of that title. Otherwise they reach the list
                               // from ALLDetail the next time FillDetail runs for that title.
                               if (OriDetailRequired.Where(x => x.TitleID == pickTmp.TitleID).Count() > 0)
                               {
                                   OriDetailRequired.AddRange(list);
                               }

                               this.ALLDetail.AddRange(list);
                           }
                           else
                           {
                               // For an existing title, the next id is one above the largest
                               // detail id it has in this category, or 1 when it has none.
                               // DefaultIfEmpty(0) keeps Max from throwing on an empty sequence.
                               int detailid = ALLDetail.Where(x => x.CateID == CurCateID && x.TitleID == pickTmp.TitleID).Select(x => x.DetailID).DefaultIfEmpty(0).Max() + 1;
                               var list = insertDetails(pdvm.PickContent, pickTmp.TitleID, detailid);


                               if (OriDetailRequired.Where(x => x.TitleID == pickTmp.TitleID).Count() > 0)
                               {
                                   OriDetailRequired.AddRange(list);
                               }

                               this.ALLDetail.AddRange(list);
                           }
                       }
                   }, (pickDisplay) =>
                   {
                       SldWorks iSwApp = ConnectSW.iSwApp;

                       if (iSwApp == null)
                       {
                           return false;
                       }

                       //获取选中项
                       ModelDoc2 modelDocument = (ModelDoc2)iSwApp.ActiveDoc;

                       // A missing active document, or any document that is not a drawing, shows a
                       // warning and ends preparation with false.
                       if (modelDocument == null || modelDocument.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
                       {
                           var mySettings = new MetroDialogSettings()
                           {
                               AffirmativeButtonText = "确定",
                           };
                           // The message is shown through MetroWin's dispatcher and is not
                           // awaited, so the delegate returns false without waiting for the user.
                           MetroWin.Dispatcher.Invoke(() =>
                           {
                               DialogManager.ShowMessageAsync(MetroWin, "警告", "请选中图纸中的技术要求!", MessageDialogStyle.Affirmative, mySettings);
                           });

                           return false;
                       }

                       SelectionMgr selectionManager = (SelectionMgr)modelDocument.SelectionManager;
                       // Only the first selected object is examined, and it has to be a note. Any
                       // other selection, or none, returns false.
                       if (selectionManager.GetSelectedObjectCount() > 0 && selectionManager.GetSelectedObjectType3(1, -1) == (int)swSelectType_e.swSelNOTES)
                       {
                           Note note = (Note)selectionManager.GetSelectedObject6(1, -1);

                           if (note != null)
                           {
                               string filename = "来自" + modelDocument.GetTitle();
                               string text = note.GetText();

                               // The candidate id follows the same rule as PPcgAddCommand: the
                               // highest current TitleID plus one, or 0 when there are no titles.
                               int maxTitle = this.OriRequired.Count > 0 ? this.OriRequired.Select(x => x.TitleID).Max() + 1 : 0;
                               PickDispalyViewModelcs pdvm = new PickDispalyViewModelcs();
                               // The pick list is a copy of the current titles plus the new
                               // candidate, which is preselected through PickSelectedID. Choosing
                               // an existing title instead appends the lines to it.
                               pdvm.PickRequired = new ObservableCollection<PTecTitleModel>(this.OriRequired);
                               pdvm.PickRequired.Add(new PTecTitleModel()
                               {
                                   CateID = CurCateID,
                                   StateValue = State.PickADD,
                                   Title = filename,
                                   TitleID = maxTitle,
                               });

                               pdvm.PickContent = text;
                               pdvm.PickSelectedID = maxTitle;

                               pickDisplay.DataContext = pdvm;

                               pickDisplay.Owner = MetroWin;
                           }
                       }
                       else
                       {
                           return false;
                       }

                       return true;
                   }, null);
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand(ExportAction);
            }
        }

        public ICommand ImportCommand
        {
            get
            {
                // Reads a text file into a brand-new category named after the file. A non-blank
                // line without *** starts a title, and each following line that begins with ***
                // becomes a detail of that title with the markers removed.
                return new RelayCommand(() =>
                {
                    var dlg = new OpenFileDialog
                    {
                        Filter = "文本文件|*.txt",
                        DefaultExt = ".txt",
                        Title = "打开UTF8编码的文本文件，如果不是UTF8，请将文本文件另存为UTF8编码！",
                        InitialDirectory = OtherConst.EXEPATH
                    };

                    if (dlg.ShowDialog() == true)
                    {
                        string filePath = dlg.FileName;

                        // The new category id is one above the highest existing id, or 0 when
                        // there are none. Title and detail ids both start at 0 inside it, and
                        // detail ids keep counting across titles instead of restarting.
                        int cateid = CategoryList.Count > 0 ? CategoryList.Select(x => x.CategoryID).Max() + 1 : 0;
                        int titleid = 0;
                        int detailid = 0;
                        if (File.Exists(filePath))
                        {
                            // A StreamReader created without an encoding argument reads UTF-8 by
                            // default.
                            using (StreamReader sr = new StreamReader(filePath))
                            {
                                string txt;
                                string next = null;

                                // The category name is the file name with its extension text
                                // removed. It is saved and added to CategoryList before any title
                                // is read.
                                string name = Path.GetFileName(filePath).Replace(Path.GetExtension(filePath), string.Empty);
                                this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTECHNICCATEGORY, cateid, name);
                                this.CategoryList.Add(new PTecCategory() { CategoryID = cateid, CategoryName = name });
                                CgSelectedIdx = CategoryList.Count - 1;

                                // next carries a line that the inner loop has already read but
                                // that does not start with ***. The outer loop then handles it as
                                // a possible title instead of reading past it.
                                while ((txt = next ?? sr.ReadLine()) != null)
                                {
                                    // next is cleared so each held line is used once. A held line
                                    // that is blank, or that contains *** anywhere, is then
                                    // dropped, because only non-blank lines without *** start a
                                    // title.
                                    next = null;
                                    //排除空行
                                    if (txt.IndexOf("***") == -1 && txt.Trim() != string.Empty)
                                    {
                                        this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTECTITLE, titleid, txt, cateid);

                                        this.ALLSubject.Add(new PTecTitleModel() { CateID = cateid, StateValue = State.Init, TitleID = titleid, Title = txt });
                                        // Consumes consecutive lines that begin with ***. A line
                                        // with *** later in the text, or without it, ends the run
                                        // and is held in next. For example, T1, ***a, ***b, T2,
                                        // ***c yields titles 0 and 1 and details 0, 1 and 2.
                                        while ((txt = sr.ReadLine()) != null)
                                        {
                                            if (txt.IndexOf("***") != 0)
                                            {
                                                next = txt;
                                                break;
                                            }

                                            string content = txt.Replace("***", string.Empty);
                                            this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTEC, detailid, titleid, content, cateid);
                                            // Imported details are not flagged UseOrderState, so
                                            // ClosingCommand does not write their counts.
                                            this.ALLDetail.Add(new PTecDetailModel() { CateID = cateid, Content = content, DetailID = detailid, TitleID = titleid });
                                            detailid++;
                                        }

                                        titleid++;
                                    }
                                }

                                // ALLSubject and ALLDetail were filled directly, so FillSubject
                                // and FillDetail rebuild the visible lists from them.
                                FillSubject();
                                FillDetail();

                            }
                        }

                        var mySettings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "确定",
                        };
                        DialogManager.ShowMessageAsync(MetroWin, "提示", "导入成功！", MessageDialogStyle.Affirmative, mySettings);
                    }
                });
            }
        }

        public ICommand DelCateCommand
        {
            get
            {
                // Asks for confirmation, then removes the current category's details, titles and
                // category row in one UpdateData batch. It then removes the same category from the
                // three in-memory lists.
                return new RelayCommand(async () =>
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "确定",
                        NegativeButtonText = "取消"
                    };

                    var result = await DialogManager.ShowMessageAsync(MetroWin, "提示", "是否删除此模板?",
                        MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    // Only a Negative answer cancels; any other result goes ahead with the
                    // deletion.
                    if (result == MessageDialogResult.Negative)
                    {
                        return;
                    }

                    try
                    {
                        this.sqlite.UpdateData(this.dbSource, new List<string>
                        {
                            string.Format(SQLConst.SQL_DELETE_PTEC, CurCateID),
                            string.Format(SQLConst.SQL_DELETE_PTECTITLE, CurCateID),
                            string.Format(SQLConst.SQL_DELETE_PTECHNICCATEGORY, CurCateID)
                        });

                        this.CategoryList.RemoveALL(x => x.CategoryID == CurCateID);
                        this.ALLSubject.RemoveAll(x => x.CateID == CurCateID);

                        this.ALLDetail.RemoveAll(x => x.CateID == CurCateID);

                        // CurCateID is set before FillSubject and FillDetail because both filter
                        // on it. It becomes the first remaining category, or -1 when none remain.
                        CgSelectedIdx = CategoryList.Count() > 0 ? 0 : -1;
                        CurCateID = CategoryList.Count() > 0 ? CategoryList.First().CategoryID : -1;
                        FillSubject();
                        FillDetail();



                        var mySettings1 = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "确定",
                        };
                        await DialogManager.ShowMessageAsync(MetroWin, "提示", "删除成功！", MessageDialogStyle.Affirmative, mySettings1);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the batch, the list updates or the refresh is logged
                        // with LogHelper and reported through MsgBox.
                        LogHelper.WriteLog("删除分类", ex);
                        MsgBox("提示", "删除失败！");
                    }
                });
            }
        }

        public ICommand CbbcgChangedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Rebuilds titles and then details after the category selection changes. Both
                    // filter on CurCateID as it stands when the command runs.
                    FillSubject();
                    FillDetail();
                });
            }
        }

        public ICommand ClosingCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Writes the use counts of flagged entries, one UpdateData call per row: first
                    // those from ALLDetail, then those from the selected list.
                    foreach (PTecDetailModel pdtm in ALLDetail.Where(x => x.UseOrderState))
                    {
                        this.sqlite.UpdateData(this.dbSource, string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, pdtm.UseOrder, pdtm.DetailID, pdtm.TitleID, pdtm.CateID));
                    }

                    foreach (SelDetailModel sdm in this.SelDetailRequired.Where(x => x.UseOrderState))
                    {
                        this.sqlite.UpdateData(this.dbSource, string.Format(SQLConst.SQL_UPDATE_PTEC_ORDER, sdm.UseOrder, sdm.DetailID, sdm.TitleID, sdm.CateID));
                    }

                    // Saves the numbering choice as 1 or 0, the values ReadSetting checks on the
                    // next start.
                    UpdateAppConfig("IsRowNum", IsRowNum ? "1" : "0");
                });
            }
        }

        public ICommand UseOrderLostFocusCommand
        {
            get
            {
                return new RelayCommand<PTecDetailModel>((ptdm) =>
                {
                    // Flags the row so ClosingCommand saves its count, then re-sorts the visible
                    // list by the possibly edited count.
                    ptdm.UseOrderState = true;
                    this.OriDetailRequired = OriDetailRequired.OrderByDescending(x => x.UseOrder).
                        ToObservableCollection();
                });
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                // Shows the help control inside a MahApps custom dialog. HelpViewModel is given a
                // callback that hides that same dialog, with this view model as the dialog
                // context.
                return new ShowControlCommand((help) =>
                {
                    var dialog = new CustomDialog() { Title = "技术要求" };

                    var coordinator = DialogCoordinator.Instance;

                    var viewModel = new HelpViewModel(instance =>
                    {
                        coordinator.HideMetroDialogAsync(this, dialog);
                    });

                    help.DataContext = viewModel;

                    dialog.Content = help;

                    // The show call runs through the window's dispatcher, and Invoke does not wait
                    // for the async lambda to finish.
                    MetroWin.Dispatcher.Invoke(new Action(async () =>
                    {
                        await coordinator.ShowMetroDialogAsync(this, dialog);
                    }));
                });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                // Replaces the visible details with every detail of the current category whose
                // text contains the term, across all titles, highest use count first. A blank term
                // leaves the list as it is. Contains is an ordinal, case-sensitive match.
                return new RelayCommand<string>((str) =>
                {
                    if (string.IsNullOrWhiteSpace(str))
                    {
                        return;
                    }
                    this.OriDetailRequired =
                       ALLDetail.Where(x => x.CateID == CurCateID && x.Content.Contains(str)).
                       OrderByDescending(x => x.UseOrder).ToObservableCollection();
                });
            }
        }

        public ICommand TextChangedCommand
        {
            get
            {
                // Shows up to eight matching details of the current category in ALLDetail order.
                // An empty SearchText matches every detail, since Contains with an empty string
                // returns true.
                return new RelayCommand(() =>
                {
                    IsPPSearch = true;
                    SearchList = ALLDetail.Where(x => x.Content.Contains(SearchText) && x.CateID == CurCateID).
                        Take(8).ToObservableCollection();
                });
            }
        }

        public ICommand PPLvDoubleClickCommand
        {
            get
            {
                // Copies the chosen suggestion into SearchText and closes the popup.
                // PPLvSelectedItem is read without a null check, so a suggestion is expected to be
                // selected first.
                return new RelayCommand(() =>
                {
                    SearchText = PPLvSelectedItem.Content;
                    //关闭PP
                    this.IsPPSearch = false;
                });
            }
        }

        /// <summary>
        /// Splits Article on CRLF, adds or strips numbering through NumDel according to IsRowNum,
        /// and joins the lines again. An empty Article is left as it is.
        /// </summary>
        private void ShowNum()
        {
            if (string.IsNullOrEmpty(this.Article))
            {
                return;
            }
            string[] txts = Regex.Split(Article, "\r\n", RegexOptions.IgnoreCase);

            Article = Recombine(NumDel(txts));
        }

        //添加或删除序号
        private string[] NumDel(string[] list)
        {
            // When numbering is on, each line gets its 1-based position as a prefix, replacing any
            // existing prefix; for example, "7、text" at index 1 becomes "2、text". When it is off,
            // a matching prefix is cut up to and including the first 、.
            if (IsRowNum)
            {
                //加序号

                for (int i = 0; i < list.Length; i++)
                {
                    if (Regex.IsMatch(list[i], regular))
                    {
                        //先删除序号
                        list[i] = (i + 1) + list[i].Remove(0, list[i].IndexOf("、"));
                    }
                    else
                    {
                        // Lines without a prefix get one, blank lines included, so an empty line
                        // becomes a bare number such as "3、".
                        list[i] = (i + 1) + "、" + list[i];
                    }
                }
            }
            else
            {
                //去序号
                for (int i = 0; i < list.Length; i++)
                {
                    if (Regex.IsMatch(list[i], regular))
                    {
                        //先删除序号
                        list[i] = list[i].Remove(0, list[i].IndexOf("、") + 1);
                    }
                }
            }

            return list;
        }

        //重组
        private string Recombine(string[] list)
        {
            // Appends CRLF after every item, then removes the final two characters. Callers always
            // pass at least one element, because Regex.Split returns one even for text with no
            // break.
            StringBuilder sb = new StringBuilder();
            foreach (var item in list)
            {
                sb.Append(item + "\r\n");
            }

            //去掉回车换行
            sb.Remove(sb.Length - 2, 2);

            return sb.ToString();
        }

        /// <summary>
        /// Pattern for a leading number prefix: one or more digits at the start of the line
        /// followed directly by 、, as in "12、". NumDel and Move both depend on it.
        /// </summary>
        private string regular = @"^\d{1,}、";

        /// <summary>
        /// Swaps the caret's line with its neighbour. If both lines carry a number prefix, only the
        /// text after the prefixes trades places, so the numbering stays in order; otherwise the
        /// whole lines swap. The first line cannot move up and the last cannot move down.
        /// </summary>
        private void Move(TextBox txt, bool isUp)
        {
            //移动
            int selStart = txt.SelectionStart; //记录光标所在的字符索引
            int iLineIndex = txt.GetLineIndexFromCharacterIndex(selStart);
            int iColIndex = txt.GetCharacterIndexFromLineIndex(iLineIndex); //从行索引中获取光标在text中的列索引
            int selLength = txt.GetLineLength(iLineIndex);

            if (isUp)
            {
                if (iLineIndex == 0)
                {
                    return;
                }
            }
            else
            {
                if (iLineIndex == txt.LineCount - 1)
                {
                    return;
                }
            }

            //获取上一行
            string sourceTxt = txt.GetLineText(iLineIndex);
            // GetLineText includes the line's trailing break. This is why both texts are trimmed
            // at the end before going back into the list, which also removes any trailing spaces
            // the lines had.
            string desTxt = isUp ? txt.GetLineText(iLineIndex - 1) : txt.GetLineText(iLineIndex + 1);

            //序号交换，没有序号，就整行交换
            if (Regex.IsMatch(sourceTxt, regular) && Regex.IsMatch(desTxt, regular))
            {
                // For example, moving "2、b" up over "1、a" leaves "2、a" on the current line and
                // "1、b" on the line above, so the list reads 1、b then 2、a.
                string a = sourceTxt.Substring(0, sourceTxt.IndexOf("、")) + desTxt.Remove(0, desTxt.IndexOf("、"));
                desTxt = desTxt.Substring(0, desTxt.IndexOf("、")) + sourceTxt.Remove(0, sourceTxt.IndexOf("、"));
                sourceTxt = a;
            }
            else
            {
                string a = desTxt;
                desTxt = sourceTxt;
                sourceTxt = a;
            }

            // Article is split again rather than read from the text box, so the box's line index
            // must address the same line in this array.
            string[] list = Regex.Split(Article, "\r\n", RegexOptions.IgnoreCase);

            if (isUp)
            {
                list[iLineIndex - 1] = desTxt.TrimEnd();
            }
            else
            {
                list[iLineIndex + 1] = desTxt.TrimEnd();
            }

            list[iLineIndex] = sourceTxt.TrimEnd();

            // The selection below is taken from the text box after Article is reassigned. It lands
            // on the moved line at its new position, so repeated presses keep moving the same
            // line.
            Article = Recombine(list);

            selStart = isUp ? txt.GetCharacterIndexFromLineIndex(iLineIndex - 1)
                : txt.GetCharacterIndexFromLineIndex(iLineIndex + 1); //前移一行

            selLength = isUp ? txt.GetLineLength(iLineIndex - 1) : txt.GetLineLength(iLineIndex + 1);

            txt.Select(selStart, selLength);

            if (isUp)
            {
                txt.ScrollToLine(iLineIndex - 1);
            }
            else
            {
                txt.ScrollToLine(iLineIndex + 1);
            }
        }

        //填充目录
        private void FillCategory()
        {
            // Reloads categories, titles and details with three queries. Each list is cleared
            // first, so running LoadCommand again does not duplicate entries. The column names
            // read below must match what the SQLConst queries return.
            this.CategoryList.Clear();
            DataTable dt = sqlite.SelectData(dbSource, SQLConst.SQL_SELECT_PTECHNICCATEGORY)?.Tables[0];
            foreach (DataRow dr in dt.Rows)
            {
                this.CategoryList.Add(new PTecCategory()
                {
                    CategoryID = Convert.ToInt32(dr["id"]),
                    CategoryName = dr["CategoryName"].ToString()
                });
            }

            this.ALLSubject.Clear();
            DataTable dtSub = sqlite.SelectData(dbSource, SQLConst.SQL_SELECT_PTECTITLE)?.Tables[0];
            foreach (DataRow dr in dtSub.Rows)
            {
                this.ALLSubject.Add(new PTecTitleModel()
                {
                    TitleID = Convert.ToInt32(dr["id"]),
                    Title = dr["title"].ToString(),
                    StateValue = State.Init,
                    CateID = Convert.ToInt32(dr["CateID"])
                });
            }

            this.ALLDetail.Clear();
            DataTable dtDel = sqlite.SelectData(dbSource, SQLConst.SQL_SELECT_PTEC)?.Tables[0];
            foreach (DataRow dr in dtDel.Rows)
            {

                // Loaded details start read-only and without UseOrderState. ClosingCommand
                // therefore writes only counts that a flagging command touched afterwards.
                this.ALLDetail.Add(new PTecDetailModel()
                {
                    DetailID = Convert.ToInt32(dr["id"]),
                    TitleID = Convert.ToInt32(dr["titleid"]),
                    Content = dr["content"].ToString(),
                    OriIsReadOnly = true,
                    CateID = Convert.ToInt32(dr["CateID"]),
                    UseOrder = Convert.ToInt32(dr["useorder"])
                });
            }
        }

        //填充父列表
        private void FillSubject()
        {
            // Titles of CurCateID in ALLSubject order. The selected index is reset to the first
            // title.
            this.OriRequired = this.ALLSubject.Where(x => x.CateID == CurCateID).
                 ToObservableCollection();
            this.SubSelectedIndex = 0;
        }

        //填充详细列表
        private void FillDetail()
        {
            // Details whose TitleID equals CategoryID within CurCateID, highest UseOrder first.
            // Equal counts keep their ALLDetail order, because OrderByDescending is a stable sort.
            this.OriDetailRequired =
                ALLDetail.Where(x => x.TitleID == CategoryID && x.CateID == CurCateID).
                OrderByDescending(x => x.UseOrder).ToObservableCollection();
        }

        /// <summary>
        /// Returns the value for an exact, case-sensitive key match, or null when the key is
        /// absent. Callers either convert that null to 0 or treat it as unset.
        /// </summary>
        private string GetAppConfig(string strKey)
        {
            foreach (string key in _config.AppSettings.Settings.AllKeys)
            {
                if (key == strKey)
                {
                    return _config.AppSettings.Settings[strKey].Value;
                }
            }
            return null;
        }

        //更新信息
        private void UpdateAppConfig(string newKey, string newValue)
        {
            // Removes any existing entry for the key and adds the new value. It then saves the
            // modified file and refreshes the cached appSettings section, so ConfigurationManager
            // readers see the change. AllKeys is an array, so removing entries while enumerating
            // it is allowed.
            foreach (string key in _config.AppSettings.Settings.AllKeys)
            {
                if (key == newKey)
                {
                    _config.AppSettings.Settings.Remove(newKey);
                }
            }

            _config.AppSettings.Settings.Add(newKey, newValue);
            _config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public bool IsInt(string value)
        {
            // Accepts an optional sign followed by zero or more digits. An empty string and a lone
            // sign therefore match: "", "-" and "+12" pass, while "1.5" does not.
            return Regex.IsMatch(value, @"^[+-]?\d*$");
        }

        public void ReadSetting()
        {
            // Only the value 1 turns numbering on. A missing key is written as 0 so the setting
            // exists afterwards.
            var result = GetAppConfig("IsRowNum");
            if (result == "1")
            {
                IsRowNum = true;
            }
            else
            {
                IsRowNum = false;
                if (result == null)
                {
                    UpdateAppConfig("IsRowNum", "0");
                }
            }
        }

        private IntPtr GetHwnd(Popup popup)
        {
            // The popup's child is hosted in its own HwndSource, and that source's handle is what
            // SetFocus needs.
            return ((HwndSource)PresentationSource.FromVisual(popup.Child)).Handle;
        }

        /// <summary>
        /// Wraps a line by width rather than by character count: characters below code 255 count 1
        /// and others count 2. Once the running width reaches lineLength, a marker character is
        /// inserted and the width resets, and the string is finally split on that marker. For
        /// example, with lineLength 4, "ab" followed by two wide characters splits after the first
        /// wide one, since the widths run 1, 2, 4.
        /// </summary>
        private string[] CutUnicodeString(string str, int lineLength)
        {
            char[] strChar = str.ToCharArray();
            int strlth = 0;
            string desstr = "";
            for (int i = 0; i < strChar.Length; i++)
            {
                if (Convert.ToInt32(strChar[i]) < 255)
                {
                    strlth += 1;
                }
                else
                {
                    strlth += 2;
                }
                desstr += strChar[i].ToString();
                // A break exactly at the end of the line leaves an empty final element. A
                // lineLength of 0, which a missing RowFontNum setting produces, breaks after every
                // character.
                if (strlth >= lineLength)
                {
                    desstr += "ぺ";
                    strlth = 0;
                }
            }
            return (desstr.Split('ぺ'));
        }

        /// <summary>
        /// Runs on each pointer move while placement is hooked. The pointer position becomes a
        /// MathPoint, is mapped through the inverse of the captured view transform into sheet
        /// coordinates, and the note is moved there. It always returns 0.
        /// </summary>
        private int MouseMove(int X, int Y, int WParam)
        {
            if (ann != null)
            {
                MathPoint mousePoint = (MathPoint)((IMathUtility)mathUtility).CreatePoint(new double[] { X, Y, 0 });
                mousePoint = (MathPoint)mousePoint.MultiplyTransform(((IMathTransform)viewform).Inverse());
                double[] position = (double[])mousePoint.ArrayData;
                ann.SetPosition(position[0], position[1], 0);
            }
            return 0;
        }

        //单击放下技术要求
        private int MouseLBtnDown(int X, int Y, int WParam)
        {
            ((SolidWorks.Interop.sldworks.Mouse)mouse).MouseMoveNotify -= MouseMove;
            ((SolidWorks.Interop.sldworks.Mouse)mouse).MouseLBtnDownNotify -= MouseLBtnDown;
            // With both handlers detached above, clearing ann ends placement and leaves the note
            // where the click put it.
            ann = null;
            return 0;
        }

        //插入技术要求到工程图，随鼠标移动，单击放下
        private void InsertCmdAction()
        {
            // Returns without a message when Article is empty or SolidWorks is not connected. It
            // warns when the active document is missing or is not a drawing.
            if (string.IsNullOrEmpty(Article))
            {
                return;
            }

            SldWorks iSwApp = ConnectSW.iSwApp;
            if (iSwApp == null)
            {
                return;
            }

            ModelDoc2 modelDocument = (ModelDoc2)iSwApp.ActiveDoc;
            if (modelDocument == null || modelDocument.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
            {
                MsgBox("警告", "请先打开工程图!");
                return;
            }

            //每行字数、字高、行距用已保存的设置
            int rowFontNum = Convert.ToInt32(GetAppConfig("RowFontNum"));
            // The note text is HeadTitle followed by every Article line, each wrapped by
            // CutUnicodeString with every row on its own line.
            StringBuilder sb = new StringBuilder(HeadTitle);
            foreach (string line in Regex.Split(Article, "\r\n"))
            {
                foreach (string row in CutUnicodeString(line, rowFontNum))
                {
                    sb.Append(Environment.NewLine + row);
                }
            }

            // The new note's annotation is kept in ann so the mouse handlers can move it after
            // this method returns.
            Note note = (Note)modelDocument.InsertNote(sb.ToString());
            ann = (Annotation)note.GetAnnotation();
            TextFormat textFormat = (TextFormat)ann.GetTextFormat(0);
            // Character height comes from FontHigh in points. RowSpace is divided by 1000, so a
            // stored 3 gives a LineSpacing of 0.003.
            textFormat.CharHeightInPts = Convert.ToInt32(GetAppConfig("FontHigh"));
            textFormat.LineSpacing = Convert.ToDouble(GetAppConfig("RowSpace")) / 1000;
            ann.SetTextFormat(0, false, textFormat);

            // View, mouse, math utility and transform are stored in fields because MouseMove and
            // MouseLBtnDown use them later, after this method has returned.
            view = modelDocument.ActiveView;
            mouse = ((ModelView)view).GetMouse();
            mathUtility = iSwApp.GetMathUtility();
            viewform = ((ModelView)view).Transform;
            ((SolidWorks.Interop.sldworks.Mouse)mouse).MouseMoveNotify += MouseMove;
            ((SolidWorks.Interop.sldworks.Mouse)mouse).MouseLBtnDownNotify += MouseLBtnDown;
        }

        public void DeleteOriDetail(object obj)
        {
            // obj is expected to be a PTecDetailModel. The detail is removed from the visible
            // list, from ALLDetail and, by category, detail id and title id, from the database.
            PTecDetailModel pdm = obj as PTecDetailModel;

            this.OriDetailRequired.Remove(pdm);
            this.ALLDetail.Remove(pdm);

            this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTEC_ID, pdm.CateID, pdm.DetailID, pdm.TitleID));
        }

        //option 对话框
        public void MsgBox(string title, string content)
        {
            // Shows a one-button message through MetroWin's dispatcher without awaiting it, so the
            // caller carries on at once.
            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = "确定"
            };
            this.MetroWin.Dispatcher.Invoke(() =>
            {
                DialogManager.ShowMessageAsync(this.MetroWin, title, content, MessageDialogStyle.Affirmative, mySettings);
            });
        }

        private void DeleteCmdAction(object obj)
        {
            // Deletes the selected details of the current title. Their DetailIDs go into an array
            // for the in-memory removal and into a parenthesised, comma-separated list for a
            // single delete statement.
            ICollection<object> objs = obj as ICollection<object>;
            if (objs == null)
            {
                return;
            }

            StringBuilder strOri = new StringBuilder("(");
            int[] idOri = new int[objs.Count];
            int i = 0;
            foreach (object o in objs)
            {
                if (o is PTecDetailModel pdm)
                {
                    // The trailing comma is trimmed after the loop. Ids 3, 5 and 8 therefore
                    // become "(3,5,8)".
                    strOri.Append(pdm.DetailID + ",");
                    idOri[i] = pdm.DetailID;
                    i++;
                }
            }

            //选中的移除
            foreach (var item in OriDetailRequired.Where(x => idOri.Contains(x.DetailID)
                && x.TitleID == CategoryID && x.CateID == CurCateID).ToObservableCollection())
            {
                // The matches are copied into a new collection first, so removing them does not
                // change the sequence being enumerated.
                this.OriDetailRequired.Remove(item);
            }

            // The same filter on TitleID and CateID is applied, because detail ids repeat across
            // titles and categories.
            this.ALLDetail.RemoveAll(x => idOri.Contains(x.DetailID) && x.TitleID == CategoryID && x.CateID == CurCateID);

            //批量部分
            string strOri2 = strOri.ToString().TrimEnd(',') + ")";
            this.sqlite.DeleteData(this.dbSource, string.Format(SQLConst.SQL_DELETE_PTECMULTI, strOri2, CategoryID, CurCateID));
        }

        //动态获取拾取窗体
        private void BtnPickCommandAction(bool? DialogResult, MetroWindow pickDisplay)
        {
            if (DialogResult == true)
            {
                //组合一个函数
                Func<string, int, int, ObservableCollection<PTecDetailModel>> insertDetails = (text, titleid, detailid) =>
                {
                    List<string> txts = text.Split(new string[] { "\r\n" }, StringSplitOptions.None).Where(s => !string.IsNullOrEmpty(s)).
                     ToList();

                    ObservableCollection<PTecDetailModel> list = new ObservableCollection<PTecDetailModel>();
                    foreach (string item in txts)
                    {
                        list.Add(new PTecDetailModel() { CateID = CurCateID, Content = item, TitleID = titleid, DetailID = detailid, UseOrderState = true });
                        this.sqlite.InsertData(this.dbSource, SQLConst.SQL_INSERT_PTEC, detailid, titleid, item, CurCateID);
                        detailid++;
                    }
                    return list;
                };

                PickDispalyViewModelcs pdvm = (PickDispalyViewModelcs)pickDisplay.DataContext;
                PTecTitleModel pickTmp = pdvm.PickRequired.Where(x => x.TitleID == pdvm.PickSelectedID)
                     .SingleOrDefault();
                if (pickTmp == null)
                {
                    return;
                }

                if (pickTmp.StateValue == State.PickADD)
                {
                    this.sqlite.InsertData(this.dbSource,
                       SQLConst.SQL_INSERT_PTECTITLE, pickTmp.TitleID, pickTmp.Title, pickTmp.CateID);

                    var list = insertDetails(pdvm.PickContent, pickTmp.TitleID, 1);

                    this.OriRequired.Add(pickTmp);
                    this.ALLSubject.Add(pickTmp);


                    if (OriDetailRequired.Where(x => x.TitleID == pickTmp.TitleID).Count() > 0)
                    {
                        OriDetailRequired.AddRange(list);
                    }

                    this.ALLDetail.AddRange(list);
                }
                else
                {
                    int detailid = ALLDetail.Where(x => x.CateID == CurCateID && x.TitleID == pickTmp.TitleID).Select(x => x.DetailID).DefaultIfEmpty(0).Max() + 1;
                    var list = insertDetails(pdvm.PickContent, pickTmp.TitleID, detailid);


                    if (OriDetailRequired.Where(x => x.TitleID == pickTmp.TitleID).Count() > 0)
                    {
                        OriDetailRequired.AddRange(list);
                    }

                    this.ALLDetail.AddRange(list);
                }
            }
        }

        private bool? PickCommandAction(MetroWindow pickDisplay)
        {
            SldWorks iSwApp = ConnectSW.iSwApp;

            if (iSwApp == null)
            {
                return false;
            }

            //获取选中项
            ModelDoc2 modelDocument = (ModelDoc2)iSwApp.ActiveDoc;

            if (modelDocument == null || modelDocument.GetType() != (int)swDocumentTypes_e.swDocDRAWING)
            {
                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "确定",
                };
                MetroWin.Dispatcher.Invoke(() =>
                {
                    DialogManager.ShowMessageAsync(MetroWin, "警告", "请选中图纸中的技术要求!", MessageDialogStyle.Affirmative, mySettings);
                });

                return false;
            }

            SelectionMgr selectionManager = (SelectionMgr)modelDocument.SelectionManager;
            if (selectionManager.GetSelectedObjectCount() > 0 && selectionManager.GetSelectedObjectType3(1, -1) == (int)swSelectType_e.swSelNOTES)
            {
                Note note = (Note)selectionManager.GetSelectedObject6(1, -1);

                if (note != null)
                {
                    string filename = "来自" + modelDocument.GetTitle();
                    string text = note.GetText();

                    int maxTitle = this.OriRequired.Count > 0 ? this.OriRequired.Select(x => x.TitleID).Max() + 1 : 0;
                    PickDispalyViewModelcs pdvm = new PickDispalyViewModelcs();
                    pdvm.PickRequired = new ObservableCollection<PTecTitleModel>(this.OriRequired);
                    pdvm.PickRequired.Add(new PTecTitleModel()
                    {
                        CateID = CurCateID,
                        StateValue = State.PickADD,
                        Title = filename,
                        TitleID = maxTitle,
                    });

                    pdvm.PickContent = text;
                    pdvm.PickSelectedID = maxTitle;

                    pickDisplay.DataContext = pdvm;

                    pickDisplay.Owner = this.MetroWin;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the current category in the layout ImportCommand reads: each title on its own
        /// line, its details after it prefixed with ***, and a blank line after each group. Line
        /// breaks inside a detail are removed so each detail stays on one line.
        /// </summary>
        private async void ExportAction()
        {
            var saveFileDialog = new SaveFileDialog();
            //设置缺省后缀名
            saveFileDialog.DefaultExt = ".txt";
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.Title = "保存成UTF8编码的记事本文件，记事本不要自动换行！";
            saveFileDialog.Filter = "文本文件|*.txt";
            saveFileDialog.FileName = "技术要求1";
            saveFileDialog.AddExtension = true;
            saveFileDialog.InitialDirectory = OtherConst.EXEPATH;

            //如果对话框选择确认
            if (saveFileDialog.ShowDialog() == true)
            {
                // 创建写入器
                FileStream fs = new FileStream(saveFileDialog.FileName, FileMode.Create);
                // A StreamWriter created without an encoding argument writes UTF-8.
                StreamWriter sw = new StreamWriter(fs);

                StringBuilder sb = new StringBuilder();
                try
                {
                    // Titles follow OriRequired's order, and details are taken from ALLDetail by
                    // title and category. A search that narrowed the visible list therefore does
                    // not limit the export.
                    foreach (var item in OriRequired)
                    {
                        sb.AppendLine(item.Title);

                        foreach (var ptdm in ALLDetail.Where(x => x.TitleID == item.TitleID && x.CateID == CurCateID))
                        {
                            sb.AppendLine("***" + ptdm.Content.Replace("\r\n", string.Empty));
                        }

                        sb.AppendLine();
                    }

                    // Dispatcher.Invoke returns once the async lambda reaches its first await. The
                    // finally block therefore flushes and closes the file before the user answers,
                    // and before Process.Start opens it.
                    await sw.WriteAsync(sb.ToString());

                    MetroWin.Dispatcher.Invoke(new Action(async () =>
                    {
                        var mySettings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "打开",
                            NegativeButtonText = "取消"
                        };
                        var result = await DialogManager.ShowMessageAsync(MetroWin, "选择", "导出成功，是否打开！",
                             MessageDialogStyle.AffirmativeAndNegative, mySettings);

                        if (result == MessageDialogResult.Affirmative)
                        {
                            // Process.Start with a file path opens the file in the program
                            // associated with its extension.
                            Process.Start(saveFileDialog.FileName);
                        }
                    }));
                }
                finally
                {
                    //清空缓冲区
                    sw.Flush();
                    //关闭流
                    sw.Close();
                    fs.Close();
                }
            }
        }
    }
}
