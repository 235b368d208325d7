/*
 * Drives the main window: the constructor reads the command line, sets up list paging on the UI
 * thread, the work queue, every command, the pipe listeners, the stored settings and the licence
 * gate. The case file behind _DatabaseClass is the shared store. Adding a video writes its record,
 * appends it to the paged list and queues hash and triple-preview work. Each queued item's begin
 * and finish handlers come back through _dispatcher to move the waiting, running and completed
 * counters and to update the video's state. Scene and frame edits write to the case file first;
 * ReloadScenes then reads the tables again and selects a scene, which in turn reloads the page of
 * frames.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection;
using EWF.NetNamedPipeBinding;
using EWF.NetNamedPipeBinding.Interfaces;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.MediaInfoLib;
using Forensic_Video_Report.Model;
using Forensic_Video_Report.Properties;
using Forensic_Video_Report.View;
using libavewfPlay;
using libavewfsave;
using Microsoft.Win32;
using PluginDescriptionModule;

namespace Forensic_Video_Report.ViewModel
{
    /// <summary>
    /// The constructor, the state the other four parts share, and the handlers of the commands no
    /// other part holds.
    /// </summary>
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// The one case-file accessor of the view model; it is handed by ref to the paging source
        /// and to report work items, so they all read and write the same instance.
        /// </summary>
        private clDatabase _DatabaseClass = new clDatabase();
        /// <summary>
        /// Hash, triple-preview and report work items go here; it is built with
        /// Environment.ProcessorCount as its first argument, e.g. 8 on an eight-core machine.
        /// </summary>
        private EWFQueue WorkQueue;
        /// <summary>
        /// Captured in the constructor on the thread that builds the view model; pipe and queue
        /// callbacks arrive on other threads and reach the bound properties only through this
        /// dispatcher.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// FVRSEGMENT: frames and progress sent by libavewfSeg.exe.
        /// </summary>
        private ServiceHost serviceHost;
        /// <summary>
        /// FVRPLAY: manual snapshots sent by the player and the plug-ins.
        /// </summary>
        private ServiceHost serviceHostPlayer;
        /// <summary>
        /// At most one player is kept: ExecutePlayItem kills a running one before it starts the
        /// next.
        /// </summary>
        private Process VideoPlayerProcess;
        private Thread AddMoreVideoThread;
        /// <summary>
        /// True while a folder add runs, so AddVideoCaller leaves the wait spinner on between
        /// files; RecursiveFileAdder clears it when the folder is done.
        /// </summary>
        private bool isAddMore;

        /// <summary>
        /// Replaced by a new collection whenever StartVideoItemVirtualization is set, so bindings
        /// must read VideoItemCollectionVirtualized again after that.
        /// </summary>
        private VirtualizingObservableCollection<VideoItem> _videoitems;
        private bool _StartVideoItemVirtualization;
        private VideoItem _SelectedVideoItem;
        /// <summary>
        /// The selected video's own record, one row read by id.
        /// </summary>
        private DataTable _VideoTable = new DataTable();
        private DataTable _CaseTable = new DataTable();
        /// <summary>
        /// Filled by ReadCurrentVideoDB and passed by ref, so the bound DefaultView changes with
        /// it.
        /// </summary>
        private DataTable _SelectedVideoTable = new DataTable();
        /// <summary>
        /// One row per scene of the selected video, with SCENEID, timestampbegin, timestampend and
        /// Name; SelectedSceneIndex is a row index into it, not a scene id.
        /// </summary>
        private DataTable _SceneTable = new DataTable();
        /// <summary>
        /// Holds one page of frames of the selected scene, or none when no scene is selected.
        /// </summary>
        private DataTable _FrameTable = new DataTable();
        /// <summary>
        /// DVG, DVV and DVA are views over the general, video and audio media-info tables, filtered
        /// to rows whose Set column is 1.
        /// </summary>
        private DataView DVG;
        private DataView DVV;
        private DataView DVA;
        private SceneItem _SelectedSceneItem;
        /// <summary>
        /// -1 until the first video is selected; SelectedSceneIndex stores out-of-range values as
        /// given but builds no scene for them.
        /// </summary>
        private int _SelectedSceneIndex = -1;
        /// <summary>
        /// 1-based page of frames shown; _maxpage is 0 while no scene is selected, so every page
        /// move is ignored then.
        /// </summary>
        private int _currentpage = 1;
        private int _maxpage;
        /// <summary>
        /// Index 2 picks 100 frames per page from _PageFramesComboboxList.
        /// </summary>
        private int _PageFramesComboboxIndex = 2;
        private int[] _PageFramesComboboxList = { 25, 50, 100, 200 };
        private int _VideoOverviewTabIndex;

        private CaseItem _caseitem = new CaseItem();
        private CaseItem _casesaveitem = new CaseItem();
        private bool _CaseExists;
        private string _MainHeaderText = "";
        private string _SaveCaseFilename;
        /// <summary>
        /// The last video id handed out; AddVideoCaller offers one more and raises it only after
        /// the record was written, so a failed add reuses the id.
        /// </summary>
        private int FileIDCounter;
        /// <summary>
        /// Set by each change written to the case file here: adds, removals, scene and frame edits
        /// and finished reports.
        /// </summary>
        private bool toSave;
        private bool _WaitSpinerVisibility;

        private int _MainTabSelectedIndex;
        /// <summary>
        /// The tab to return to when the report screen closes, whether by cancel or by generating.
        /// </summary>
        private int _MainTabSaver;
        private MainTabItems LicensManagmentSaver;
        private WindowState _MainWindowState = WindowState.Normal;
        private string _MainWindoMaximizeBox = "☐";
        private bool _TabletMode;

        private AsyncObservableCollection<RecentFileItem> _RecentFiles = new AsyncObservableCollection<RecentFileItem>();
        private AsyncObservableCollection<SkipItem> _SkippedItems = new AsyncObservableCollection<SkipItem>();
        private AsyncObservableCollection<Plugin> _PluginItems = new AsyncObservableCollection<Plugin>();
        private Visibility _ErrorInformationAvailable = Visibility.Collapsed;
        private bool _hasPlugins;
        private string StartupDir;
        private string PluginXMLDIR;
        private BulkViewerWindow _BulkViewerWindow;

        /// <summary>
        /// Set by the constructor when an argument is an existing file or folder; with several, the
        /// last one decides.
        /// </summary>
        private AutomaticWorker MainAutomaticWorker = AutomaticWorker.None;
        private string _StartFileName = "";
        private string _StartFolderName = "";
        private bool _RecursiveActivatedChecked;
        /// <summary>
        /// Set by an XWAYS or UFED argument; XWAYS and UFED record which of the two it was.
        /// </summary>
        private bool PLUGINStart;
        private bool XWAYS;
        private bool UFED;

        /// <summary>
        /// Starts true and is cleared only for a registered copy; MakeReport passes it on, so a
        /// trial copy writes the trial report.
        /// </summary>
        private bool _trial = true;
        /// <summary>
        /// Set when the copy is neither registered nor in a running trial; the registration screen
        /// is then the only one opened.
        /// </summary>
        private bool _exit;
        private bool _changeLic;
        private string _licensekey = "";
        private string _Owner1 = "";
        private string _Owner2 = "";

        /// <summary>
        /// True when the scene detection started up (GetFraunhoferInit returned 0) at construction.
        /// </summary>
        private bool _TVSisTrue;
        private bool _HHIActivatedChecked;
        private Visibility _HHIActivatedCheckedVisibility = Visibility.Collapsed;
        private bool _IntelActivatedChecked;
        private bool _IntelHWActivateChecked;
        private bool _DisableHeaderCheck;
        /// <summary>
        /// The three triple indices pick from _Triple1Settings, _Triple2Settings and
        /// _Triple3Settings; with all at 0 a preview is queued with 10, 50 and 80.
        /// </summary>
        private int _Triple1ComboboxIndex;
        private int _Triple2ComboboxIndex;
        private int _Triple3ComboboxIndex;
        private int[] _Triple1Settings = { 10, 20, 30 };
        private int[] _Triple2Settings = { 50, 60, 70 };
        private int[] _Triple3Settings = { 80, 90, 95 };
        private string _SnapDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// 0 or 1 as TripleNoSeekChecked sets it; the number itself goes to every TPWorkItem.
        /// </summary>
        private int _NoSeek;

        private SegmentToogle _segmenttoggle = SegmentToogle.Fixed;
        private SegmentWorkItemToggle _segmentworkitemtoggle = SegmentWorkItemToggle.SingleFile;
        private bool _OverwriteExistingFrames;
        /// <summary>
        /// Number of frames the percent mode takes, spread evenly over the video.
        /// </summary>
        private int[] _PercentSettings = { 5, 10, 20, 25, 50, 100 };
        /// <summary>
        /// Index into _PercentSettings; 0 picks 5 frames.
        /// </summary>
        private int _PercentComboboxIndex;
        /// <summary>
        /// Seconds between two frames in time mode.
        /// </summary>
        private int[] _TimeSettings = { 1, 2, 5, 10, 30, 60 };
        /// <summary>
        /// Index into _TimeSettings; 0 picks one frame each second.
        /// </summary>
        private int _TimeComboboxIndex;
        /// <summary>
        /// Scene, shot and sub-shot sensitivities of content mode, in percent.
        /// </summary>
        private int[] _HHISettingsInt = { 10, 25, 50, 75, 90 };
        /// <summary>
        /// Index 2 picks 50 percent from _HHISettingsInt for each of the three sensitivities.
        /// </summary>
        private int _HHIComboboxIndexScene = 2;
        private int _HHIComboboxIndexShot = 2;
        private int _HHIComboboxIndexSubShot = 2;
        private bool _HHISceneSeparateChecked;
        /// <summary>
        /// Shortest scene of the Nablet mode, in frames.
        /// </summary>
        private int[] _NabletFrameLength = { 10, 25, 50, 100 };
        private int[] _NabletMotionVector = { 8, 16, 32, 64 };
        /// <summary>
        /// Index 0 picks a shortest scene of 10 frames and a motion vector of 8.
        /// </summary>
        private int _NabletFrameLengthIndex;
        private int _NabletMotionVectorIndex;
        private int _NabletSensitivity = 50;

        private ReportToogle _reporttoggle = ReportToogle.Full;
        private bool _ReportNotes = true;
        private bool _ReportShortFileInfo;
        private bool _ReportMediainfo = true;
        private bool _ReportScenes = true;
        private bool _ReportOpen = true;
        /// <summary>
        /// MakeReport passes this plus one, so the default 2 asks for 3 pictures per row.
        /// </summary>
        private int _PicturesCountIndex = 2;
        private int _MediaInfoFileIndex;
        /// <summary>
        /// One entry only, so MediaInfoFileIndex must stay 0 for MakeReport's lookup to succeed.
        /// </summary>
        private string[] _MediaInfoFiles = { "Standard" };
        private string _ReportFileName = "";

        /// <summary>
        /// Queue counters shown by QStats: an item adds to waiting when queued, moves to running in
        /// its begin handler and to completed in its finish handler.
        /// </summary>
        private int ThreadPoolWaiting;
        private int ThreadPoolRunning;
        private int ThreadPoolCompleted;

        #endregion

        #region DLL Functions

        /// <summary>
        /// Fills the caller's MONITORINFO object, which is why it is passed [In, Out].
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);

        /// <summary>
        /// Returns the handle of the monitor a window lies on, chosen by flags.
        /// </summary>
        [DllImport("user32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: the dispatcher is taken first because the paging setup and every
        /// callback use it; settings are read after _TVSisTrue is known; the pipe hosts open last.
        /// A failure anywhere in the try block shows one message and skips the rest of it, e.g. no
        /// pipe host opens when reading plug-ins throws.
        /// </summary>
        public MainWindowViewModel(string[] args)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Folder of the running program; the player and the Plugins folder are found from it.
            StartupDir = System.Windows.Forms.Application.StartupPath;
            PluginXMLDIR = Path.Combine(StartupDir, "Plugins");
            DisplayName = WindowTitle + " - " + Assembly.GetExecutingAssembly().GetName().Version;

            // A file or folder on the command line is added once the window has loaded; XWAYS and
            // UFED mark a start by the X-Ways XTension or the UFED wrapper.
            foreach (string arg in args)
            {
                // Each argument is tested in this order: the literal XWAYS, the literal UFED, an
                // existing file, an existing folder; anything else is ignored. For "a.mp4
                // D:\cases" both start names are set, but the folder, coming last, decides the
                // automatic worker.
                if (arg == "XWAYS")
                    XWAYS = PLUGINStart = true;
                else if (arg == "UFED")
                    UFED = PLUGINStart = true;
                else if (File.Exists(arg))
                {
                    _StartFileName = arg;
                    MainAutomaticWorker = AutomaticWorker.File;
                }
                else if (Directory.Exists(arg))
                {
                    _StartFolderName = arg;
                    MainAutomaticWorker = AutomaticWorker.Directory;
                }
            }

            // The virtualizing lists page on the UI thread, as the bulk viewer sets up for its own.
            if (!VirtualizationManager.IsInitialized)
            {
                // Only the first view model in the process sets this up; later ones find
                // IsInitialized and reuse it.
                VirtualizationManager.Instance.UiThreadExcecuteAction = a => _dispatcher.Invoke(a);
                // Pending paging work is run once a second at background priority on the UI
                // thread.
                new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (s, a) => VirtualizationManager.Instance.ProcessActions(), _dispatcher).Start();
            }
            // The list pages its items from the case file through the shared accessor.
            _videoitems = new VirtualizingObservableCollection<VideoItem>(new PaginationManager<VideoItem>(new VideoItemSource(ref _DatabaseClass)));
            WorkQueue = new EWFQueue(Environment.ProcessorCount, 1);

            this.MainWindowClosing = new RelayCommand(param => this.ExecuteMainWindowClosingCommand());
            this.RequestClose += this.ExecuteCloseCommand;
            this.HelpCommand = new RelayCommand(param => this.ExecuteHelpCommand());
            this.MinimizeCommand = new RelayCommand(param => this.ExecuteMinimizeCommand());
            this.MaximizeCommand = new RelayCommand(param => this.ExecuteMaximizeCommand());
            this.AddVideoCommand = new RelayCommand(param => this.ExecuteAddVideoCommand());
            // The folder add runs on AddMoreVideoThread, not on the UI thread.
            this.AddVideoMoreCommand = new RelayCommand(param => this.ExecuteAddMoreVideoCommand());
            this.AboutCommand = new RelayCommand(param => this.ExecuteAboutOpenCommand());
            this.RemoveCommand = new RelayCommand(param => this.ExecuteRemove());

            this.NewCaseCommand = new RelayCommand(param => this.ExecuteNewCase());
            this.CreateCaseCommand = new RelayCommand(param => this.ExecuteCreateCase());
            this.OpenCaseCommand = new RelayCommand(param => this.ExecuteOpenCase());
            this.SaveCaseCommand = new RelayCommand(param => this.ExecuteSaveCase());
            this.SaveCaseAsCommand = new RelayCommand(param => this.ExecuteSaveCaseAs());
            this.EditCaseCommand = new RelayCommand(param => this.ExecuteEditCase());
            this.CancelNewCaseCommand = new RelayCommand(param => this.ExecuteCancelNewCaseCommand());
            this.EditSaveCommand = new RelayCommand(param => this.ExecuteEditSaveCommand());
            this.EditCancleCommand = new RelayCommand(param => this.ExecuteEditCancleCommand());
            this.SegmentOpenVideoCommand = new RelayCommand(param => this.ExecuteOpenSegmentation());
            this.StartSegmentation = new RelayCommand(param => this.ExecuteSegmentation());
            this.CancelSegmentation = new RelayCommand(param => this.ExecuteCancelSegmentation());
            this.ExecuteReportVideoCommand = new RelayCommand(param => this.ExecuteReportVideo());
            this.RegisterCommand = new RelayCommand(param => this.ExecuteRegister());
            this.TrialStartCommand = new RelayCommand(param => this.ExecuteTrialStart());
            this.Checkup = new RelayCommand(param => this.ExecuteCheckup());
            this.CasePopupClose = new RelayCommand(param => this.ExecuteCasePopupClose());
            this.RegisterOpenCommand = new RelayCommand(param => this.ExecuteRegisterOpenCommand());
            this.AboutCloseCommand = new RelayCommand(param => this.ExecuteAboutCloseCommand());
            this.AboutOpenCommand = new RelayCommand(param => this.ExecuteAboutOpenCommand());

            this.GeneralSettingSetCommand = new RelayCommand(param => this.ExecuteGeneralSettingSetCommand());
            this.GeneralSettingCancelCommand = new RelayCommand(param => this.ExecuteGeneralSettingCancelCommand());
            this.EditMediaTemplateCommand = new RelayCommand(param => this.ExecuteEditMediaTemplateCommand());
            this.SettingsOpenCommand = new RelayCommand(param => this.ExecuteSettingsOpenCommand());

            this.GenerateReport = new RelayCommand(param => this.ExecuteGenerateReport());
            this.CancelReport = new RelayCommand(param => this.ExecuteCancelReport());
            this.ReportSaveFileNameCommand = new RelayCommand(param => this.ExecuteReportSaveFileName());

            this.PlayCommand = new RelayCommand(param => this.ExecutePlay(param));
            this.StopCommand = new RelayCommand(param => this.ExecuteStop(param));
            this.ToggleMuteCommand = new RelayCommand(param => this.ExecuteToggleMute(param));
            this.PlayItemCommand = new RelayCommand(param => this.ExecutePlayItem(param));
            this.FramePressedCommand = new RelayCommand(param => this.ExecuteFramePressed(param));

            this.SplitFrame = new RelayCommand(param => this.ExecuteSplitFrame(param));
            // -1 joins with the scene before, 1 with the one after; ExecuteMergeScene checks both
            // ends.
            this.MergeSceneLeft = new RelayCommand(param => this.ExecuteMergeScene(-1));
            this.MergeSceneRight = new RelayCommand(param => this.ExecuteMergeScene(1));
            this.SceneNameToggleCommand = new RelayCommand(param => this.ExecuteSceneNameToggle(param));
            this.StripCopy = new RelayCommand(param => this.ExecuteStripCopy(param));
            this.SaveStrip = new RelayCommand(param => this.ExecuteSaveStrip(param));
            this.MetaCopy = new RelayCommand(param => this.ExecuteMetaCopy(param));
            this.MetaSave = new RelayCommand(param => this.ExecuteMetaSave(param));
            this.EvidenceTextBoxEdited = new RelayCommand(param => this.ExecuteEvidenceTextBoxEdited(param));

            // ShowFramePage ignores pages out of 1.._maxpage, so Before on page 1 and Next on the
            // last page do nothing.
            this.FirstFramePage = new RelayCommand(param => this.ShowFramePage(1));
            this.BeforeFramePage = new RelayCommand(param => this.ShowFramePage(_currentpage - 1));
            this.NextFramePage = new RelayCommand(param => this.ShowFramePage(_currentpage + 1));
            this.LastFramePage = new RelayCommand(param => this.ShowFramePage(_maxpage));
            this.SingleVideoAdder = new RelayCommand(param => this.ExecuteSingleVideoAdder());
            this.FolderVideoAdder = new RelayCommand(param => this.ExecuteFolderVideoAdder());

            this.SnapDirCommand = new RelayCommand(param => this.ExecuteSnapDirCommand());
            this.DeleteScene = new RelayCommand(param => this.ExecuteDeleteScene());
            this.ResetFrames = new RelayCommand(param => this.ExecuteResetFrames());
            this.DeleteFrame = new RelayCommand(param => this.ExecuteDeleteFrame(param));
            this.VideoBoxView = new RelayCommand(param => this.ExecuteVideoBoxView());
            this.VideoListView = new RelayCommand(param => this.ExecuteVideoListView());
            this.SkippedListView = new RelayCommand(param => this.ExecuteSkippedListView());
            this.PluginView = new RelayCommand(param => this.ExecutePluginView());
            this.LoadLic = new RelayCommand(param => this.ExecuteLoadLic());
            this.RegisterCancelCommand = new RelayCommand(param => this.ExecuteRegisterCancelCommand());
            // Same handler as FramePressedCommand, opening the frame window.
            this.FrameInfoCommand = new RelayCommand(param => this.ExecuteFramePressed(param));
            this.BulkViewCommand = new RelayCommand(param => this.ExecuteBulkViewCommand());

            // What the pipe services receive is handed on to the handlers below.
            EWFNotify.Instance.MessageChanged += PipeMessageChanged;
            // The notifiers are process-wide singletons; their events fire on pipe threads, so
            // each handler below moves its work to the dispatcher.
            EWFPlayNotify.Instance.ManualDataTableChanged += PlayerSnapshotsChanged;
            EWFSegmentationNotify.Instance.LibavewfsaveDataChanged += SegmentationDataChanged;

            try
            {
                // Content segmentation is offered only where the scene detection starts up; the
                // settings read needs to know.
                _TVSisTrue = new libavsave(true).GetFraunhoferInit() == 0;
                ExecuteGeneralSettingRead();
                ReadRecentFiles();
                if (Directory.Exists(PluginXMLDIR))
                {
                    // Without a Plugins folder the plug-in list stays empty.
                    ReadPlugins();
                }

                serviceHost = OpenPipeHost(typeof(EWFSegmentationService), typeof(IEWFSegmentationService), "net.pipe://localhost/FVRSEGMENT", "NetNamedPipeBindingHostSegmenter");
                serviceHostPlayer = OpenPipeHost(typeof(EWFPlayService), typeof(IEWFPlayService), "net.pipe://localhost/FVRPLAY", "NetNamedPipeBindingHostPlay");
            }
            catch (Exception ex)
            {
                // Shown once for whichever step failed; the view model is still built.
                MessageBox.Show(string.Format("MainWindowViewModel:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Licence: a registered copy runs in full, a running trial as trial; otherwise only the
            // registration screen is open and closing needs no questions.
            if (Reg.AlwaysRegistered())
            {
                _trial = false;
                _Owner1 = Reg.ExaminerString;
                _Owner2 = Reg.ExaminerEmailString;
            }
            else if (!Reg.CheckTrial())
            {
                // With _exit set, closing asks no questions.
                _exit = true;
                MainTabSelectedIndex = (int)MainTabItems.RegisterScreen;
            }
        }

        /// <summary>
        /// Hosts one pipe service with the message sizes its clients send (a frame or a table of
        /// snapshots in one message).
        /// </summary>
        private static ServiceHost OpenPipeHost(Type ServiceType, Type ContractType, string BaseAddress, string EndpointAddress)
        {
            // No transport security, as on the ELVEMEX host of SingleInstance; both ends must
            // agree on this mode.
            NetNamedPipeBinding Binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            // Near the Int32 limit so a whole frame or snapshot table fits into one message; the
            // default limit would refuse it.
            Binding.MaxBufferSize = Int32.MaxValue - 1;
            Binding.MaxReceivedMessageSize = Int32.MaxValue - 1;
            // Maximum reader quotas so large arrays and long strings inside a message are read in
            // full.
            Binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            ServiceHost Host = new ServiceHost(ServiceType, new Uri(BaseAddress));
            Host.AddServiceEndpoint(ContractType, Binding, EndpointAddress);
            // Open fails if another process already listens on the address; the constructor's
            // catch shows that.
            Host.Open();
            return Host;
        }

        /// <summary>
        /// The recent case files the closing handler stored, most recent first.
        /// </summary>
        private void ReadRecentFiles()
        {
            // Values are named "1" up to _maxRecentDocs; missing or empty names are skipped, so
            // with only "1" and "3" set the list holds those two in that order.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(_memoEditorPath);
            if (rk != null)
            {
                for (int i = 1; i <= _maxRecentDocs; i++)
                {
                    string FullName = rk.GetValue(i.ToString()) as string;
                    if (!String.IsNullOrEmpty(FullName))
                        _RecentFiles.Add(new RecentFileItem(FullName));
                }
                rk.Close();
            }
        }

        #endregion

        #region Pipe notifications

        private void PipeMessageChanged(object sender, EventArgs e)
        {
            // Read on the pipe thread now, so the handler gets this message's text even if the
            // notifier is set again.
            string Message = ((EWFNotify)sender).Message;
            // Invoke waits until NamedPipeQueue has run, so the pipe call returns only after the
            // message is queued.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() => NamedPipeQueue(Message)));
        }

        private void PlayerSnapshotsChanged(object sender, EventArgs e)
        {
            // File id, list position and table are taken out of the notifier before switching
            // threads for the same reason as in PipeMessageChanged.
            EWFPlayNotify Notify = (EWFPlayNotify)sender;
            int FileID = Notify.FileID;
            int PositionID = Notify.POSITION;
            DataTable Snapshots = Notify.ManualDataTable;
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() => ManualSnapshootReturn(FileID, PositionID, Snapshots)));
        }

        /// <summary>
        /// The segmentation handlers hand their own work to the dispatcher.
        /// </summary>
        private void SegmentationDataChanged(object sender, EventArgs e)
        {
            EWFSegmentationNotify Notify = (EWFSegmentationNotify)sender;
            // Progress is tested first, then the T3P flag for triple-preview frames; anything else
            // is a segmentation frame.
            if (Notify.IsProgress)
                SegmentationProgress(Notify.FileID, Notify.POSITION, Notify.Progress);
            else if (Notify.T3P)
                TripleNewBitmap(Notify.libavewfsaveData, e);
            else
                SegmentationNewBitmap(Notify.libavewfsaveData, e);
        }

        #endregion

        #region Window and screens

        public string WindowTitle
        {
            // The assembly name, not AssemblyTitle.
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        public string TitleVersion
        {
            get
            {
                // Major and minor only, e.g. "5.0" from version 5.0.0.0.
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("{0}.{1}", v.Major, v.Minor);
            }
        }

        /// <summary>
        /// No change notification is raised; only a two-way binding keeps the window and this value
        /// in step.
        /// </summary>
        public WindowState MainWindowState
        {
            get { return _MainWindowState; }
            set { _MainWindowState = value; }
        }

        public string MainWindoMaximizeBox
        {
            get { return _MainWindoMaximizeBox; }
            set { _MainWindoMaximizeBox = value; }
        }

        public int MainTabSelectedIndex
        {
            get { return _MainTabSelectedIndex; }
            set
            {
                _MainTabSelectedIndex = value;
                OnPropertyChanged("MainTabSelectedIndex");
            }
        }

        public int VideoOverviewTabIndex
        {
            get { return _VideoOverviewTabIndex; }
            set
            {
                _VideoOverviewTabIndex = value;
                OnPropertyChanged("VideoOverviewTabIndex");
            }
        }

        public string MainHeaderText
        {
            get { return _MainHeaderText; }
            set
            {
                _MainHeaderText = value;
                OnPropertyChanged("MainHeaderText");
            }
        }

        public bool WaitSpinerVisibility
        {
            get { return _WaitSpinerVisibility; }
            set
            {
                _WaitSpinerVisibility = value;
                OnPropertyChanged("WaitSpinerVisibility");
            }
        }

        /// <summary>
        /// True lets the closing handler keep the window open.
        /// </summary>
        public bool CloseHandlerHandeled { get; set; }

        /// <summary>
        /// Waiting / running / completed, e.g. "2 / 1 / 5" with two items queued, one running and
        /// five done.
        /// </summary>
        public string QStats
        {
            get { return string.Format("{0} / {1} / {2}", ThreadPoolWaiting, ThreadPoolRunning, ThreadPoolCompleted); }
        }

        public Visibility ErrorInformationAvailable
        {
            // Read-only; RecursiveFileAdder sets the field and raises the change itself.
            get { return _ErrorInformationAvailable; }
        }

        public AsyncObservableCollection<SkipItem> SkippedItems
        {
            get { return _SkippedItems; }
        }

        public AsyncObservableCollection<Plugin> PluginItems
        {
            get { return _PluginItems; }
        }

        #endregion

        #region Licence

        public string LicenseKey
        {
            get { return _licensekey; }
            set { _licensekey = value; }
        }

        public string Owner1
        {
            get { return _Owner1; }
        }

        public string Owner2
        {
            get { return _Owner2; }
        }

        /// <summary>
        /// The trial can be started from the registration screen only while none was ever started,
        /// so a trial that has run out stays closed.
        /// </summary>
        public Visibility TrialStartVisibility
        {
            // Never started: TrialStartDate is null, so the button shows. Started 40 days ago: the
            // date is stored and the button stays hidden although no days are left. While changing
            // a licence it is hidden either way.
            get { return (!_changeLic && Reg.TrialStartDate == null) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility TrialStartExitVisibility
        {
            get { return _changeLic ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility ChangeLic
        {
            get { return _changeLic ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        #region Case

        /// <summary>
        /// A case exists once the case file holds its case record.
        /// </summary>
        public bool CaseExists
        {
            // _CaseExists answers at once; otherwise the case table is read from the file on every
            // get, and any row counts as a case.
            get
            {
                DataTable Case = new DataTable();
                // A failed read counts as no case.
                return _CaseExists || (_DatabaseClass.ReadCaseDB(ref Case) && Case.Rows.Count > 0);
            }
            set { _CaseExists = value; }
        }

        public string CaseNo
        {
            // Case fields live in _caseitem; each setter raises its own name.
            get { return _caseitem.CaseNo; }
            set { _caseitem.CaseNo = value; OnPropertyChanged("CaseNo"); }
        }

        public string CaseDesc
        {
            get { return _caseitem.CaseDesc; }
            set { _caseitem.CaseDesc = value; OnPropertyChanged("CaseDesc"); }
        }

        public string CaseExaminer
        {
            get { return _caseitem.Examiner; }
            set { _caseitem.Examiner = value; OnPropertyChanged("CaseExaminer"); }
        }

        public string CaseNotes
        {
            get { return _caseitem.Notes; }
            set { _caseitem.Notes = value; OnPropertyChanged("CaseNotes"); }
        }

        public string CaseCreationDate
        {
            get { return _caseitem.CreationDate; }
        }

        public string SaveCaseFilename
        {
            get { return _SaveCaseFilename; }
            set { _SaveCaseFilename = value; OnPropertyChanged("SaveCaseFilename"); }
        }

        public AsyncObservableCollection<RecentFileItem> RecentFiles
        {
            get { return _RecentFiles; }
        }

        /// <summary>
        /// Picking a recent case file opens it.
        /// </summary>
        public RecentFileItem SelectedRecentFile
        {
            // Always null, so the list shows no selection and the same file can be picked again;
            // the change raised in the setter makes the binding read that null back.
            get { return null; }
            set
            {
                // A file that no longer exists is passed over without a message.
                if (value != null && File.Exists(value.FullName))
                    OpenCase(value.FullName);
                OnPropertyChanged("SelectedRecentFile");
            }
        }

        #endregion

        #region Videos

        public VirtualizingObservableCollection<VideoItem> VideoItemCollectionVirtualized
        {
            get { return _videoitems; }
        }

        /// <summary>
        /// Setting it pages the video list anew from the case file now open, and selects its first
        /// video.
        /// </summary>
        public bool StartVideoItemVirtualization
        {
            get { return _StartVideoItemVirtualization; }
            set
            {
                _StartVideoItemVirtualization = value;
                // Setting false only stores the flag; true rebuilds the list, so positions follow
                // the case file's current order.
                if (value)
                {
                    _videoitems = new VirtualizingObservableCollection<VideoItem>(new PaginationManager<VideoItem>(new VideoItemSource(ref _DatabaseClass)));
                    // With no videos the selection becomes null, which empties the overview.
                    SelectedVideoItem = (_videoitems.Count > 0) ? _videoitems.ElementAt(0) : null;
                }
            }
        }

        /// <summary>
        /// The video shown in the overview: its record, media information, scenes and the first
        /// page of frames of its first scene. With none (the last video removed) they are emptied.
        /// </summary>
        public VideoItem SelectedVideoItem
        {
            get { return _SelectedVideoItem; }
            set
            {
                // Set first, because the tables and FramesTabVisibility below read it.
                _SelectedVideoItem = value;
                // A new data set each time, so a video without stored media info shows empty views
                // instead of the previous video's.
                MediaInfoDataSet MDS = new MediaInfoDataSet();
                if (_SelectedVideoItem != null)
                {
                    _DatabaseClass.ReadCurrentVideoDB(ref _SelectedVideoTable, _SelectedVideoItem.Id);
                    // The column holds DBNull when no media info was stored; only a byte array is
                    // parsed as XML.
                    if (_SelectedVideoTable.Rows.Count > 0 && _SelectedVideoTable.Rows[0]["MediaInfoDataSet"] is byte[])
                        MDS.ReadXml(new MemoryStream((byte[])_SelectedVideoTable.Rows[0]["MediaInfoDataSet"]));
                    // Fills the scene table and resets the frame table by ref.
                    _DatabaseClass.ReadSceneDB(_SelectedVideoItem.Id, ref _SceneTable, ref _FrameTable);
                }
                else
                {
                    _SelectedVideoTable = new DataTable();
                    // The frame table is not cleared here; SelectedSceneIndex = 0 below finds no
                    // rows and clears it.
                    _SceneTable = new DataTable();
                }
                DVG = new DataView(MDS.GeneralMediaInfoDataTable) { RowFilter = "Set = 1" };
                DVV = new DataView(MDS.VideoMediaInfoDataTable) { RowFilter = "Set = 1" };
                DVA = new DataView(MDS.AudioMediaInfoDataTable) { RowFilter = "Set = 1" };
                OnPropertyChanged("SelectedVideoItem");
                OnPropertyChanged("SelectedVideoItemTable");
                OnPropertyChanged("GetGeneralMediaInfo");
                OnPropertyChanged("GetVideoMediaInfo");
                OnPropertyChanged("GetAudioMediaInfo");
                OnPropertyChanged("SceneTable");
                OnPropertyChanged("FramesTabVisibility");
                // Reselects the first scene, which loads its first page of frames, or clears the
                // frames when the video has none.
                SelectedSceneIndex = 0;
            }
        }

        public DataView SelectedVideoItemTable
        {
            get { return _SelectedVideoTable.DefaultView; }
        }

        public DataView GetGeneralMediaInfo
        {
            get { return DVG; }
        }

        public DataView GetVideoMediaInfo
        {
            get { return DVV; }
        }

        public DataView GetAudioMediaInfo
        {
            get { return DVA; }
        }

        public Visibility FramesTabVisibility
        {
            // Hidden for no selection and for a video not yet marked as having frames.
            get { return (_SelectedVideoItem != null && _SelectedVideoItem.IsHasFrames) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Looks for a video at its 1-based list position first, then by its id.
        /// </summary>
        private VideoItem FindVideoItem(int ID, int POSITION)
        {
            // Positions are 1-based. For ID 7 at POSITION 3 the third item is checked first; if a
            // removal shifted it, the whole list is searched by id, and null is returned when the
            // video is gone.
            if (POSITION >= 1 && POSITION <= _videoitems.Count && _videoitems.ElementAt(POSITION - 1).Id == ID)
                return _videoitems.ElementAt(POSITION - 1);
            return _videoitems.FirstOrDefault(X => X.Id == ID);
        }

        /// <summary>
        /// Adds one video to the case: its record with media information and the hidden-container
        /// check (both made by the VideoItem), then queues its hash and its triple preview. Plugin
        /// items go on to segmentation once the preview is done.
        /// </summary>
        private void AddVideoCaller(string Filepath, bool IsPlugin, string Evidence, int XWaysID, PROCESSITEM ProcessItem)
        {
            // Adds run one at a time so two adds cannot take the same position or file id.
            lock (_locker_AddVideo)
            {
                // Position is the next 1-based list place, the id one past the last given out;
                // e.g. with 4 videos and counter 9 the new one is position 5, id 10.
                VideoItem vi = new VideoItem(Filepath, _videoitems.Count + 1, FileIDCounter + 1, IsPlugin);
                // Without a video stream the file is no video.
                if (String.IsNullOrEmpty(vi.Width))
                    throw new InvalidDataException(Resources.SkipVideoFileError);
                vi.Evidence = Evidence;
                vi.PluginExternID = XWaysID;
                // The id counter is raised only after this write succeeds.
                if (!_DatabaseClass.AddVideoDB(vi))
                    throw new IOException(Resources.ERRORSavingCaseFile);
                FileIDCounter++;
                _DatabaseClass.UpdateVideoDB_Progress(vi);
                _videoitems.Add(vi);
                toSave = true;
                // The first video added to an empty selection is shown at once.
                if (_SelectedVideoItem == null)
                    SelectedVideoItem = vi;

                ThreadWorkItemMD5 WorkItemHash = new ThreadWorkItemMD5(vi.FullName, vi.Id);
                WorkItemHash.POSITION = vi.Position;
                // The hash item has two finish handlers; both run, in the order they were added.
                WorkItemHash.BeginExecution += new EventHandler(ProcessExecuteHashVideo);
                WorkItemHash.FinishExecution += new EventHandler(FinishedExecuteHashVideo);
                WorkItemHash.FinishExecution += new EventHandler(HashQueueMD5Ready);
                WorkQueue.AddElement(WorkItemHash);
                // Each add queues two items, so waiting rises by 2 per video.
                ThreadPoolWaiting++;

                // Values from the three triple settings and the no-seek flag; indices 0, 1 and 2
                // give 10, 60 and 95.
                TPWorkItem WorkItemTriple = new TPWorkItem(vi.FullName, vi.Id, _Triple1Settings[_Triple1ComboboxIndex], _Triple2Settings[_Triple2ComboboxIndex], _Triple3Settings[_Triple3ComboboxIndex], _NoSeek);
                WorkItemTriple.POSITION = vi.Position;
                WorkItemTriple.Duration = vi.DurationLong;
                WorkItemTriple.BeginExecution += new EventHandler(ProcessExecuteTripleVideo);
                WorkItemTriple.FinishExecution += new EventHandler(FinishedExecuteTripleVideo);
                WorkQueue.AddElement(WorkItemTriple);
                ThreadPoolWaiting++;
                OnPropertyChanged("QStats");

                // During a folder add the spinner stays on until RecursiveFileAdder ends.
                if (!isAddMore)
                    WaitSpinerVisibility = false;
            }
        }

        /// <summary>
        /// Runs on AddMoreVideoThread: adds every file of the folder, and of its subfolders when
        /// recursion is on. A file that cannot be added is listed as skipped and the rest go on.
        /// </summary>
        private void RecursiveFileAdder(string Folderpath)
        {
            try
            {
                // With recursion off only the folder's own files are listed.
                SearchOption Option = _RecursiveActivatedChecked ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // "*" lists every file, not only videos; others fail in AddVideoCaller and appear
                // as skipped. If listing fails, e.g. on an unreadable subfolder, no file is added
                // and the error is shown.
                foreach (string Filepath in Directory.GetFiles(Folderpath, "*", Option))
                {
                    // Each add runs on the UI thread and this thread waits for it, so files are
                    // added one by one in listing order.
                    _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        try
                        {
                            AddVideoCaller(Filepath, false, "", -1, null);
                        }
                        catch (Exception e)
                        {
                            // Written to the log before the skipped entry is shown.
                            File.AppendAllText(GlobalVariables.LogFile, String.Format("RecursiveFileAdder:\r\nMessage: {0}\r\nFile: {1}\r\n", e.Message, Filepath));
                            SkipItem SKI = new SkipItem();
                            SKI.FileName = Path.GetFileName(Filepath);
                            SKI.FullName = Path.GetDirectoryName(Filepath);
                            SKI.Reason = Resources.SkipVideoFileError;
                            _SkippedItems.Add(SKI);
                            // The property has no setter, so the field is set and the change
                            // raised here.
                            _ErrorInformationAvailable = Visibility.Visible;
                            OnPropertyChanged("ErrorInformationAvailable");
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                _dispatcher.Invoke(new Action(() => MessageBox.Show(String.Format("RecursiveFileAdder:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error)));
            }
            // Reached after success and after the outer catch alike, so the spinner and flag are
            // cleared in both cases.
            _dispatcher.Invoke(new Action(() =>
            {
                isAddMore = false;
                WaitSpinerVisibility = false;
            }));
        }

        private void ExecuteRemove()
        {
            if (_SelectedVideoItem == null)
                return;
            try
            {
                // Queued work of this video is taken off the queue before its record goes.
                WorkQueue.RemoveElement(_SelectedVideoItem.Id);
                _DatabaseClass.RemoveVideoDB(_SelectedVideoItem.Id);
                // Rebuilding the list renumbers positions and selects the first video, not a
                // neighbour of the removed one.
                StartVideoItemVirtualization = true;
                OnPropertyChanged("VideoItemCollectionVirtualized");
                toSave = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteRemove:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ExecuteMetaCopy(object Parameter)
        {
            // Parameter picks general, video or audio metadata as in ExecuteMetaSave.
            StringBuilder copyme = new StringBuilder();
            // Parameter 0, 1 or 2 picks general, video or audio; ToTable(true, …) keeps distinct
            // Name and Value pairs, each copied as a line like "Width;1920".
            foreach (DataRow srw in new[] { DVG, DVV, DVA }[(int)Parameter].ToTable(true, new[] { "Name", "Value" }).Rows)
            {
                copyme.AppendLine(srw["Name"] + ";" + srw["Value"]);
            }
            Clipboard.SetText(copyme.ToString());
        }

        /// <summary>
        /// Parameter is the element showing the triple strip.
        /// </summary>
        private void ExecuteStripCopy(object Parameter)
        {
            // Rendered at 96 dpi; a null result copies nothing.
            BitmapSource Strip = CreateElementScreenshot((FrameworkElement)Parameter, 96);
            if (Strip != null)
                Clipboard.SetImage(Strip);
        }

        private void ExecuteSaveStrip(object Parameter)
        {
            BitmapSource Strip = CreateElementScreenshot((FrameworkElement)Parameter, 96);
            if (Strip == null || _SelectedVideoItem == null)
                return;
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = Resources.JPEGFilesJpgJpgAllFiles;
            // The video's full file name plus ".jpg", e.g. "clip.mp4.jpg".
            dlg.FileName = _SelectedVideoItem.FileName + ".jpg";
            dlg.OverwritePrompt = true;
            dlg.Title = Resources.SaveYourForensicVideoReportFrameTo;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The WPF image is turned into a System.Drawing bitmap so it can be saved as JPEG.
                BitmapFromSource(Strip).Save(dlg.FileName, ImageFormat.Jpeg);
            }
        }

        #endregion

        #region Player

        /// <summary>
        /// Parameter is the MediaElement of the player tab; it plays the selected video.
        /// </summary>
        private void ExecutePlay(object Parameter)
        {
            System.Windows.Controls.MediaElement Player = (System.Windows.Controls.MediaElement)Parameter;
            // Nothing happens without a selection or when the video file is no longer there.
            if (_SelectedVideoItem == null || !_SelectedVideoItem.IsExisting)
                return;
            Uri Source = new Uri(_SelectedVideoItem.FullName);
            // Setting the same source again would reload the video; leaving it lets Play resume
            // where it stopped.
            if (Player.Source != Source)
                Player.Source = Source;
            Player.Play();
        }

        private void ExecuteStop(object Parameter)
        {
            ((System.Windows.Controls.MediaElement)Parameter).Stop();
        }

        private void ExecuteToggleMute(object Parameter)
        {
            System.Windows.Controls.MediaElement Player = (System.Windows.Controls.MediaElement)Parameter;
            Player.IsMuted = !Player.IsMuted;
        }

        /// <summary>
        /// Opens the video (Parameter, else the selected one) in the player program, whose
        /// snapshots come back over the FVRPLAY pipe. One player runs at a time.
        /// </summary>
        private void ExecutePlayItem(object Parameter)
        {
            VideoItem videoItem = (Parameter as VideoItem) ?? _SelectedVideoItem;
            if (videoItem == null || !videoItem.IsExisting)
                return;
            try
            {
                // A player that already exited is simply replaced.
                if (VideoPlayerProcess != null && !VideoPlayerProcess.HasExited)
                    VideoPlayerProcess.Kill();
                VideoPlayerProcess = new Process();
                VideoPlayerProcess.StartInfo.FileName = Path.Combine(StartupDir, "libavewfPlay.exe");
                // Id, width, height, quoted path, duration cut to a whole number and list
                // position, e.g. 4 1920 1080 "C:\v\a.mp4" 125 3.
                VideoPlayerProcess.StartInfo.Arguments = videoItem.Id + " " + videoItem.WidthInt + " " + videoItem.HeightInt + " \"" + videoItem.FullName + "\" " + (long)videoItem.DurationLong + " " + videoItem.Position;
                // The player speaks English unless the program runs in German, as the plug-ins do.
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName != "de")
                    VideoPlayerProcess.StartInfo.Arguments = "EN " + VideoPlayerProcess.StartInfo.Arguments;
                VideoPlayerProcess.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("PlayVideoItem:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Scenes and frames

        public DataView SceneTable
        {
            get { return _SceneTable.DefaultView; }
        }

        public DataView FrameTable
        {
            get { return _FrameTable.DefaultView; }
        }

        public int[] PageFramesComboboxList
        {
            get { return _PageFramesComboboxList; }
        }

        /// <summary>
        /// Selecting a scene shows the first page of its frames.
        /// </summary>
        public int SelectedSceneIndex
        {
            get { return _SelectedSceneIndex; }
            set
            {
                _SelectedSceneIndex = value;
                // Cleared first, so an index out of range leaves no scene selected.
                _SelectedSceneItem = null;
                // -1, or an index past the last scene, takes the else branch and empties the
                // frames.
                if (_SelectedVideoItem != null && value >= 0 && value < _SceneTable.Rows.Count)
                {
                    DataRow Scene = _SceneTable.Rows[value];
                    // The column holds a boxed Int64, which must be unboxed as Int64 before
                    // narrowing; a direct cast to int would throw. Times are stored as DateTime
                    // binary values.
                    _SelectedSceneItem = new SceneItem(_SelectedVideoItem.Id, (int)(Int64)Scene["SCENEID"], DateTime.FromBinary((long)Scene["timestampbegin"]), DateTime.FromBinary((long)Scene["timestampend"]), null);
                    _SelectedSceneItem.SceneName = Scene["Name"].ToString();
                }
                else
                {
                    _FrameTable = new DataTable();
                    _maxpage = 0;
                }
                // Assigns the page size to itself so its setter runs again for the newly selected
                // scene.
                PageFramesComboboxIndex = _PageFramesComboboxIndex;
                OnPropertyChanged("SelectedSceneIndex");
            }
        }

        private void ShowFramePage(int Page)
        {
            // Page must lie in 1.._maxpage; with _maxpage 3, Next from page 3 asks for 4 and is
            // ignored.
            if (_SelectedSceneItem == null || Page < 1 || Page > _maxpage)
                return;
            _currentpage = Page;
            int PageSize = _PageFramesComboboxList[_PageFramesComboboxIndex];
            // Page 3 at 100 per page reads 100 frames from offset 200.
            _DatabaseClass.ReadFramesDB(_SelectedVideoItem.Id, _SelectedSceneItem.SceneID, ref _FrameTable, (_currentpage - 1) * PageSize, PageSize);
            OnPropertyChanged("FrameTable");
            OnPropertyChanged("CurrentMaxPage");
        }

        /// <summary>
        /// Reads the scenes of the selected video again and selects the scene at SceneIndex, or the
        /// last one.
        /// </summary>
        private void ReloadScenes(int SceneIndex)
        {
            _DatabaseClass.ReadSceneDB(_SelectedVideoItem.Id, ref _SceneTable, ref _FrameTable);
            OnPropertyChanged("SceneTable");
            // With no frames left anywhere in the video it is marked as having none, stored, and
            // the frames tab hides.
            if (_DatabaseClass.FramesCountDB(_SelectedVideoItem.Id) <= 0)
            {
                _SelectedVideoItem.IsHasFrames = false;
                _SelectedVideoItem.UpdateFrameFinished();
                _DatabaseClass.UpdateVideoDB_Progress(_SelectedVideoItem);
                OnPropertyChanged("FramesTabVisibility");
            }
            // Clamps to the last scene: with 5 scenes an index of 5 selects 4; with none, -1
            // clears the frames.
            SelectedSceneIndex = Math.Min(SceneIndex, _SceneTable.Rows.Count - 1);
            toSave = true;
        }

        /// <summary>
        /// Sets the scene's begin, end and frame count from the frames it holds.
        /// </summary>
        private void UpdateSceneItems(int VideoID, int SceneID)
        {
            // The first row's time becomes the begin, the last row's the end and the row count the
            // frame total; a scene without frames is left as it was.
            DataTable SceneDT = new DataTable();
            _DatabaseClass.ReadFramesDB_onlyShort(VideoID, SceneID, ref SceneDT);
            if (SceneDT.Rows.Count > 0)
                _DatabaseClass.UpdateScene_Sceneitems(VideoID, SceneID, (long)SceneDT.Rows[0]["timeposition"], (long)SceneDT.Rows[SceneDT.Rows.Count - 1]["timeposition"], SceneDT.Rows.Count);
        }

        /// <summary>
        /// Parameter is the frame (a row of FrameTable): it and the frames after it in its scene
        /// become a new scene. The scene's first frame cannot start a new one.
        /// </summary>
        private void ExecuteSplitFrame(object Parameter)
        {
            // A right click beside the frames selects none.
            if (!(Parameter is DataRowView))
                return;
            try
            {
                // The frame row carries its own scene id, so the scene is taken from the frame,
                // not from the selection.
                DataRow Frame = ((DataRowView)Parameter).Row;
                int VideoID = _SelectedVideoItem.Id;
                int SceneID = (int)(Int64)Frame["SCENEID"];
                long TimePosition = (long)Frame["timeposition"];
                DataTable Before = new DataTable();
                // Frames of this scene up to one tick before the clicked frame; none means it is
                // the scene's first frame and nothing changes.
                _DatabaseClass.ReadFramesDB_toTime(VideoID, SceneID, ref Before, TimePosition - 1);
                if (Before.Rows.Count == 0)
                    return;

                // Lowest free scene id from 0: with ids 0, 1 and 3 in use the new scene gets 2.
                int NewSceneID = 0;
                while (_DatabaseClass.ScenesCountDB(VideoID, NewSceneID) > 0)
                    NewSceneID++;
                // Moves the clicked frame and all later frames of the scene to the new id before
                // the new scene record exists.
                _DatabaseClass.UpdateFramesDB_fromTime(VideoID, SceneID, NewSceneID, TimePosition);
                DataTable After = new DataTable();
                // Read back to find the new scene's last time and its frame count.
                _DatabaseClass.ReadFramesDB_fromTime(VideoID, NewSceneID, ref After, TimePosition);
                // The clicked frame, resized with 200 as the target size, becomes the new scene's
                // thumbnail.
                Bitmap Thumb = ResizeImage(new Bitmap(System.Drawing.Image.FromStream(new MemoryStream((byte[])Frame["frame"]))), 200);
                SceneItem NewScene = new SceneItem(VideoID, NewSceneID, DateTime.FromBinary(TimePosition), DateTime.FromBinary((long)After.Rows[After.Rows.Count - 1]["timeposition"]), Thumb);
                _DatabaseClass.InsertScene_Scene(NewScene, After.Rows.Count);
                // The thumbnail is freed once written into the case file.
                NewScene.Dispose();
                // The old scene now ends before the clicked frame, so its times and count are read
                // again from what is left.
                UpdateSceneItems(VideoID, SceneID);
                // Asks for the scene after the current one; ReloadScenes clamps if there is none.
                ReloadScenes(_SelectedSceneIndex + 1);
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteSplitFrame:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Joins the selected scene with the one before (-1) or after (1) it; the earlier of the two
        /// keeps its name and thumbnail and takes the other's frames.
        /// </summary>
        private void ExecuteMergeScene(int Direction)
        {
            // Selected scene 2 with Direction -1 merges rows 1 and 2; at the first or last row the
            // step off the end is refused.
            int Other = _SelectedSceneIndex + Direction;
            if (_SelectedSceneItem == null || Other < 0 || Other >= _SceneTable.Rows.Count)
                return;
            try
            {
                int VideoID = _SelectedVideoItem.Id;
                int First = Math.Min(_SelectedSceneIndex, Other);
                // The earlier row's id is kept, the later one's frames move to it and its record
                // is removed.
                int KeepID = (int)(Int64)_SceneTable.Rows[First]["SCENEID"];
                int DropID = (int)(Int64)_SceneTable.Rows[Math.Max(_SelectedSceneIndex, Other)]["SCENEID"];
                _DatabaseClass.UpdateFramesDB_AllFrames(VideoID, DropID, KeepID);
                _DatabaseClass.RemoveSceneDB(VideoID, DropID);
                UpdateSceneItems(VideoID, KeepID);
                // Selects the kept scene, which now sits at the earlier index.
                ReloadScenes(First);
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteMergeScene:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Parameter is the edited scene name; an empty name is ignored.
        /// </summary>
        private void ExecuteSceneNameToggle(object Parameter)
        {
            string SceneName = Parameter as string;
            if (_SelectedSceneItem == null || string.IsNullOrEmpty(SceneName))
                return;
            // The case file is written first; the table row and item change only when that write
            // succeeds, so no reload is needed.
            if (_DatabaseClass.UpdateScene_SceneSceneName(_SelectedVideoItem.Id, _SelectedSceneItem.SceneID, SceneName))
            {
                _SelectedSceneItem.SceneName = SceneName;
                _SceneTable.Rows[_SelectedSceneIndex]["Name"] = SceneName;
                toSave = true;
            }
        }

        private void ExecuteDeleteScene()
        {
            if (_SelectedSceneItem == null)
                return;
            // Reselecting the same index shows the scene that moved up into its place, or the last
            // one.
            _DatabaseClass.RemoveSceneAndFrameDB(_SelectedVideoItem.Id, _SelectedSceneItem.SceneID);
            ReloadScenes(_SelectedSceneIndex);
        }

        /// <summary>
        /// Parameter is the frame (a row of FrameTable). A scene left without frames goes too; a
        /// scene that lost its first frame takes the next one as its thumbnail.
        /// </summary>
        private void ExecuteDeleteFrame(object Parameter)
        {
            // A right click beside the frames selects none.
            if (!(Parameter is DataRowView))
                return;
            try
            {
                DataRow Frame = ((DataRowView)Parameter).Row;
                int VideoID = _SelectedVideoItem.Id;
                int SceneID = (int)(Int64)Frame["SCENEID"];
                // The frame row carries FRAMEID as a boxed Int64, unboxed before narrowing.
                _DatabaseClass.RemoveSingleFrameDB(VideoID, (int)(Int64)Frame["FRAMEID"]);
                // Counted for this scene only; the last frame of a scene takes the scene with it.
                if (_DatabaseClass.FramesCountDB(VideoID, SceneID) == 0)
                {
                    _DatabaseClass.RemoveSceneDB(VideoID, SceneID);
                }
                else
                {
                    UpdateSceneItems(VideoID, SceneID);
                    // Run on every deletion that leaves frames, so the thumbnail matches the
                    // scene's current first frame.
                    _DatabaseClass.UpdateScene_SceneThumbFromFirstFrame(VideoID, SceneID);
                }
                ReloadScenes(_SelectedSceneIndex);
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteDeleteFrame:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes all scenes and frames of the selected video, so it can be segmented anew.
        /// </summary>
        private void ExecuteResetFrames()
        {
            // Refused while segmentation of the video is still pending.
            if (_SelectedVideoItem == null || _SelectedVideoItem.IsSegmentationPending)
                return;
            _DatabaseClass.RemoveFramesDB(_SelectedVideoItem);
            // No frames remain, so ReloadScenes marks the video as having none and clears the
            // selection.
            ReloadScenes(0);
        }

        /// <summary>
        /// Parameter is the frame (a row of FrameTable); it opens in the frame window with its time
        /// and the description of the plug-in that made it.
        /// </summary>
        private void ExecuteFramePressed(object Parameter)
        {
            // A right click beside the frames selects none.
            if (!(Parameter is DataRowView))
                return;
            try
            {
                DataRow Frame = ((DataRowView)Parameter).Row;
                // Decoded from the frame's stored image bytes; the window is sized to the frame.
                System.Drawing.Image FrameImage = System.Drawing.Image.FromStream(new MemoryStream((byte[])Frame["frame"]));
                FrameWindow Window = new FrameWindow(FrameImage.Width, FrameImage.Height);
                FrameViewerViewModel ViewModel = new FrameViewerViewModel(FrameImage, Frame["timestamp"].ToString(), _SelectedVideoItem.FileName, FrameImage.Width, FrameImage.Height);
                // Comment holds the text of the plug-in that made the frame; frames without one
                // show no description.
                if (!string.IsNullOrEmpty(Frame["Comment"] as string))
                    ViewModel.PluginDescription = PluginDetails.PluginDescriptionLongString((string)Frame["Comment"]);
                EventHandler handler = null;
                // The handler removes itself before closing so the view model no longer refers to
                // the closed window.
                handler = delegate
                {
                    ViewModel.RequestClose -= handler;
                    Window.Close();
                };
                ViewModel.RequestClose += handler;
                Window.DataContext = ViewModel;
                // Shown without blocking, so several frame windows can be open at once.
                Window.Show();
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("ExecuteFramePressed:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Segmentation settings

        public bool SegmentTogglePercent
        {
            get { return _segmenttoggle == SegmentToogle.Fixed; }
            // Bound to radio buttons: an unchecked button passes false, which is ignored, and only
            // the checked one sets the mode.
            set { if (value) _segmenttoggle = SegmentToogle.Fixed; }
        }

        public bool SegmentToggleTime
        {
            get { return _segmenttoggle == SegmentToogle.Time; }
            set { if (value) _segmenttoggle = SegmentToogle.Time; }
        }

        public bool SegmentToggleContent
        {
            get { return _segmenttoggle == SegmentToogle.Content; }
            set { if (value) _segmenttoggle = SegmentToogle.Content; }
        }

        public bool SegmentToggleContentNablet
        {
            get { return _segmenttoggle == SegmentToogle.ContentNablet; }
            set { if (value) _segmenttoggle = SegmentToogle.ContentNablet; }
        }

        public bool SegmentWorkItemToggleSingle
        {
            // Same radio pattern for single file or all files.
            get { return _segmentworkitemtoggle == SegmentWorkItemToggle.SingleFile; }
            set { if (value) _segmentworkitemtoggle = SegmentWorkItemToggle.SingleFile; }
        }

        public bool SegmentWorkItemToggleAll
        {
            get { return _segmentworkitemtoggle == SegmentWorkItemToggle.AllFiles; }
            set { if (value) _segmentworkitemtoggle = SegmentWorkItemToggle.AllFiles; }
        }

        public bool OverwriteExistingFrames
        {
            get { return _OverwriteExistingFrames; }
            set { _OverwriteExistingFrames = value; }
        }

        public int[] PercentSettings
        {
            get { return _PercentSettings; }
        }

        public int PercentComboboxIndex
        {
            get { return _PercentComboboxIndex; }
            set { _PercentComboboxIndex = value; OnPropertyChanged("PercentComboboxIndex"); }
        }

        public int[] TimeSettings
        {
            get { return _TimeSettings; }
        }

        public int TimeComboboxIndex
        {
            get { return _TimeComboboxIndex; }
            set { _TimeComboboxIndex = value; OnPropertyChanged("TimeComboboxIndex"); }
        }

        public int[] HHISettings
        {
            get { return _HHISettingsInt; }
        }

        public int HHIComboboxIndexScene
        {
            get { return _HHIComboboxIndexScene; }
            set { _HHIComboboxIndexScene = value; OnPropertyChanged("HHIComboboxIndexScene"); }
        }

        public int HHIComboboxIndexShot
        {
            get { return _HHIComboboxIndexShot; }
            set { _HHIComboboxIndexShot = value; OnPropertyChanged("HHIComboboxIndexShot"); }
        }

        public int HHIComboboxIndexSubShot
        {
            get { return _HHIComboboxIndexSubShot; }
            set { _HHIComboboxIndexSubShot = value; OnPropertyChanged("HHIComboboxIndexSubShot"); }
        }

        public bool HHISceneSeparateChecked
        {
            get { return _HHISceneSeparateChecked; }
            set { _HHISceneSeparateChecked = value; OnPropertyChanged("HHISceneSeparateChecked"); }
        }

        public int[] NabletFrameLength
        {
            get { return _NabletFrameLength; }
        }

        public int[] NabletMotionVector
        {
            get { return _NabletMotionVector; }
        }

        public int NabletFrameLengthIndex
        {
            get { return _NabletFrameLengthIndex; }
            set { _NabletFrameLengthIndex = value; OnPropertyChanged("NabletFrameLengthIndex"); }
        }

        public int NabletMotionVectorIndex
        {
            get { return _NabletMotionVectorIndex; }
            set { _NabletMotionVectorIndex = value; OnPropertyChanged("NabletMotionVectorIndex"); }
        }

        public int NabletSensitivity
        {
            get { return _NabletSensitivity; }
            set { _NabletSensitivity = value; OnPropertyChanged("NabletSensitivity"); }
        }

        /// <summary>
        /// Nablet's content mode is offered together with the HHI one.
        /// </summary>
        public Visibility NabletVisibility
        {
            // Bound to the HHI setting, read when the view asks.
            get { return _HHIActivatedChecked ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        #region General settings

        /// <summary>
        /// No change notification; the settings screen writes it and NabletVisibility reads it.
        /// </summary>
        public bool HHIActivatedChecked
        {
            get { return _HHIActivatedChecked; }
            set { _HHIActivatedChecked = value; }
        }

        public Visibility HHIActivatedCheckedVisibility
        {
            get { return _HHIActivatedCheckedVisibility; }
            set { _HHIActivatedCheckedVisibility = value; OnPropertyChanged("HHIActivatedCheckedVisibility"); }
        }

        public bool IntelActivatedChecked
        {
            get { return _IntelActivatedChecked; }
            set { _IntelActivatedChecked = value; }
        }

        public bool IntelHWActivateChecked
        {
            get { return _IntelHWActivateChecked; }
            set { _IntelHWActivateChecked = value; }
        }

        public bool DisableHeaderCheck
        {
            get { return _DisableHeaderCheck; }
            set { _DisableHeaderCheck = value; OnPropertyChanged("DisableHeaderCheck"); }
        }

        public bool TripleNoSeekChecked
        {
            get { return _NoSeek == 1; }
            // Stored as 1 or 0, the form TPWorkItem takes.
            set { _NoSeek = value ? 1 : 0; }
        }

        public int[] Triple1Settings
        {
            get { return _Triple1Settings; }
        }

        public int[] Triple2Settings
        {
            get { return _Triple2Settings; }
        }

        public int[] Triple3Settings
        {
            get { return _Triple3Settings; }
        }

        public int Triple1ComboboxIndex
        {
            get { return _Triple1ComboboxIndex; }
            set { _Triple1ComboboxIndex = value; }
        }

        public int Triple2ComboboxIndex
        {
            get { return _Triple2ComboboxIndex; }
            set { _Triple2ComboboxIndex = value; }
        }

        public int Triple3ComboboxIndex
        {
            get { return _Triple3ComboboxIndex; }
            set { _Triple3ComboboxIndex = value; }
        }

        public string SnapDir
        {
            get { return _SnapDir; }
            set { _SnapDir = value; OnPropertyChanged("SnapDir"); }
        }

        #endregion

        #region Report

        public bool ReportToggleShort
        {
            get { return _reporttoggle == ReportToogle.Short; }
            // Radio pattern as for the segmentation modes.
            set { if (value) _reporttoggle = ReportToogle.Short; }
        }

        public bool ReportToggleFull
        {
            get { return _reporttoggle == ReportToogle.Full; }
            set { if (value) _reporttoggle = ReportToogle.Full; }
        }

        public bool ReportNotes
        {
            get { return _ReportNotes; }
            set { _ReportNotes = value; OnPropertyChanged("ReportNotes"); }
        }

        public bool ReportShortFileInfo
        {
            get { return _ReportShortFileInfo; }
            set { _ReportShortFileInfo = value; OnPropertyChanged("ReportShortFileInfo"); }
        }

        public bool ReportMediainfo
        {
            get { return _ReportMediainfo; }
            set { _ReportMediainfo = value; OnPropertyChanged("ReportMediainfo"); }
        }

        public bool ReportScenes
        {
            get { return _ReportScenes; }
            set { _ReportScenes = value; OnPropertyChanged("ReportScenes"); }
        }

        public bool ReportOpen
        {
            get { return _ReportOpen; }
            set { _ReportOpen = value; }
        }

        /// <summary>
        /// Index into 1, 2 or 3 pictures per row of the report.
        /// </summary>
        public int PicturesCountIndex
        {
            get { return _PicturesCountIndex; }
            set { _PicturesCountIndex = value; OnPropertyChanged("PicturesCountIndex"); }
        }

        public string[] MediaInfoFiles
        {
            get { return _MediaInfoFiles; }
        }

        public int MediaInfoFileIndex
        {
            get { return _MediaInfoFileIndex; }
            set { _MediaInfoFileIndex = value; }
        }

        public string ReportSaveFileName
        {
            get { return _ReportFileName; }
            set { _ReportFileName = value; OnPropertyChanged("ReportSaveFileName"); }
        }

        private void ExecuteReportVideo()
        {
            if (_SelectedVideoItem == null)
                return;
            // Remembers the current tab for cancel and generate.
            _MainTabSaver = _MainTabSelectedIndex;
            // Default name in the snapshot folder, e.g. clip.mp4.pdf on the desktop.
            ReportSaveFileName = Path.Combine(_SnapDir, _SelectedVideoItem.FileName + ".pdf");
            MainTabSelectedIndex = (int)MainTabItems.ReportScreen;
        }

        private void ExecuteCancelReport()
        {
            MainTabSelectedIndex = _MainTabSaver;
        }

        private void ExecuteReportSaveFileName()
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "PDF (*.pdf)|*.pdf";
            // The dialog starts from the current file name only; a chosen file replaces the whole
            // path.
            dlg.FileName = Path.GetFileName(_ReportFileName);
            dlg.OverwritePrompt = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ReportSaveFileName = dlg.FileName;
            }
        }

        private void ExecuteGenerateReport()
        {
            // The tab is restored before the checks, so the report screen closes even when nothing
            // is queued.
            MainTabSelectedIndex = _MainTabSaver;
            if (_SelectedVideoItem == null || string.IsNullOrEmpty(_ReportFileName))
                return;
            // Always queued with logging on.
            MakeReport(_SelectedVideoItem.Id, _SelectedVideoItem.Position, _ReportFileName, true, _ReportOpen);
        }

        /// <summary>
        /// Queues the PDF report of one video with the report options set; a trial copy writes the
        /// trial report.
        /// </summary>
        private void MakeReport(int ID, int Position, string SaveFileName, bool LogInfo, bool ReportOpen)
        {
            // PicturesCountIndex 0 to 2 gives 1 to 3 pictures per row; the short flag follows the
            // report toggle; the shared case accessor goes by ref.
            ThreadWorkItemReport WorkItemReport = new ThreadWorkItemReport(ID, SaveFileName, _trial, LogInfo, ReportOpen, _ReportNotes, _ReportShortFileInfo, _ReportScenes,
                                                                           _ReportMediainfo, _MediaInfoFiles[_MediaInfoFileIndex], _reporttoggle == ReportToogle.Short, _PicturesCountIndex + 1, ref _DatabaseClass, ReportProgress);
            WorkItemReport.POSITION = Position;
            WorkItemReport.BeginExecution += new EventHandler(ProcessExecuteReport);
            WorkItemReport.FinishExecution += new EventHandler(FinishedExecuteReport);
            WorkQueue.AddElement(WorkItemReport);
            ThreadPoolWaiting++;
            OnPropertyChanged("QStats");
        }

        private void ProcessExecuteReport(object sender, EventArgs e)
        {
            WorkItem TSItem = (WorkItem)sender;
            // Counter and flag changes run on the UI thread, after the queue has started the item.
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                ThreadPoolWaiting--;
                ThreadPoolRunning++;
                OnPropertyChanged("QStats");
                // The video may have been removed or moved; it is looked up by id and position and
                // skipped when gone.
                VideoItem CurrentVideoItem = FindVideoItem(TSItem.ID, TSItem.POSITION);
                if (CurrentVideoItem != null)
                {
                    CurrentVideoItem.IsReportPending = true;
                    CurrentVideoItem.UpdatePending();
                }
            }));
        }

        /// <summary>
        /// The video counts as reported once its PDF was written (progress 100).
        /// </summary>
        private void FinishedExecuteReport(object sender, EventArgs e)
        {
            // Cast to the report item to read its ReportProgress.
            ThreadWorkItemReport TSItem = (ThreadWorkItemReport)sender;
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                ThreadPoolRunning--;
                ThreadPoolCompleted++;
                OnPropertyChanged("QStats");
                VideoItem CurrentVideoItem = FindVideoItem(TSItem.ID, TSItem.POSITION);
                if (CurrentVideoItem != null)
                {
                    CurrentVideoItem.IsReportPending = false;
                    // Below 100, e.g. a failed write, the pending mark is cleared but the video is
                    // not marked as reported.
                    if (TSItem.ReportProgress == 100)
                        CurrentVideoItem.IsHasReport = true;
                    CurrentVideoItem.UpdatePending();
                    CurrentVideoItem.UpdateReportFinished();
                    // The new state is stored and the case marked for saving.
                    _DatabaseClass.UpdateVideoDB_Progress(CurrentVideoItem);
                    toSave = true;
                }
            }));
        }

        #endregion
    }
}
