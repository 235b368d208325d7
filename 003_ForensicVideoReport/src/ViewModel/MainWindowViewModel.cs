/*
 * Runs part of the main window's view model: paging of frames for the selected scene, window
 * lifecycle and drag-and-drop handlers, the license screens, and text commands sent in from other
 * processes. Commands arrive through NamedPipeQueue or as WM_COPYDATA messages caught by WndProc,
 * which WindowLoaded hooks into the window; both split the text on CRLF and dispatch on the first
 * line. NEWITEM sends a file or folder through InsertAutomaticWork, while CASEITEM and PROCESSITEM
 * go through PLUGINNewCase and PLUGINAutomaticWork under a shared lock. FVRREADY restores saved
 * segmentation and report choices from the current user's registry. CaseExists,
 * MainAutomaticWorker, the start paths and MainTabSelectedIndex are shared across these paths, and
 * items from PROCESSITEM are added only after a case exists.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Forensic_Video_Report.Model;
using Forensic_Video_Report.View;
using libavewfPlay;
using Win32 = Microsoft.Win32;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using System.Windows.Media;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;

using Size = System.Drawing.Size;
using System.Windows.Threading;
using PdfSharpCore.Pdf.Filters;
using PluginDescriptionModule;
using Forensic_Video_Report.Properties;

namespace Forensic_Video_Report.ViewModel
{
    public partial class MainWindowViewModel : WorkspaceViewModel
    {
        #region Properties

        #region SceneFrames Database Settings

        /// <summary>
        /// Chooses the page size from _PageFramesComboboxList and reloads the first page of frames
        /// for the selected scene. The page count is the frame count divided by the page size,
        /// rounded up: 95 frames with a page size of 20 gives 4.75, so 5 pages.
        /// </summary>
        public int PageFramesComboboxIndex
        {
            get
            {
                return _PageFramesComboboxIndex;
            }
            set
            {
                _PageFramesComboboxIndex = value;

                if (_SelectedSceneItem != null)
                {
                    // The division is done in double before Math.Ceiling so the partial last page
                    // is kept; integer division would give 4 instead of 5 in the example above.
                    // With no selected scene the old page count stays as it was.
                    _maxpage = (int)Math.Ceiling((double)_DatabaseClass.FramesCountDB(_SelectedVideoItem.Id, _SelectedSceneItem.SceneID) / (double)_PageFramesComboboxList[_PageFramesComboboxIndex]);
                }
                // A new page size always restarts at page 1, because the old page number could be
                // past the new page count.
                _currentpage = 1;

                if (_SelectedSceneItem != null)
                {
                    // The row offset is (page - 1) * pageSize, so page 1 starts at row 0. The
                    // frame table is filled in place through the ref argument.
                    _DatabaseClass.ReadFramesDB(_SelectedVideoItem.Id, _SelectedSceneItem.SceneID, ref _FrameTable, (_currentpage - 1) * _PageFramesComboboxList[_PageFramesComboboxIndex], _PageFramesComboboxList[_PageFramesComboboxIndex]);
                }
                // Both notifications are raised even when no scene is selected, so the view
                // rebinds to whatever the table and page label hold at that moment.
                OnPropertyChanged("FrameTable");
                OnPropertyChanged("CurrentMaxPage");
            }
        }

        public string CurrentMaxPage
        {
            get
            {
                // Fills the localized page label with the current page and the page count, for
                // example 1 and 5 after the reload above.
                return String.Format(Properties.Resources.FramePageOf, _currentpage, _maxpage);
            }
        }
        #endregion

        #region Plugin

        public Visibility HasPlugins
        {
            get
            {
                // Turns the plugin flag into layout visibility. Collapsed, not Hidden, so the
                // plugin controls take no space when there are none.
                if (_hasPlugins == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        #endregion

        /// <summary>
        /// Plain flag with no change notification. The backing field is passed to each DialogOk
        /// built in this file, so those dialogs follow the same mode.
        /// </summary>
        public bool TabletMode
        {
            get
            {
                return _TabletMode;
            }
            set
            {
                _TabletMode = value;
            }
        }

        public Visibility TabletModeButtonVis
        {
            get
            {
                // Returns Collapsed whatever TabletMode holds, so the button bound to this never
                // shows.
                return Visibility.Collapsed;
            }
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Teardown runs in a fixed order: both service hosts are closed, then the player process
        /// is killed, then temporary files are released. e.Cancel is never set, so the window still
        /// closes when releasing fails and its message box appears.
        /// </summary>
        public void WindowClosing(object sender, CancelEventArgs e)
        {
            //Release close all connections and release all files
            if (serviceHost != null)
            {
                serviceHost.Close();
            }
            if (serviceHostPlayer != null)
            {
                serviceHostPlayer.Close();
            }

            //Close videoplayer process without question
            if (VideoPlayerProcess != null)
            {
                // Kill is only attempted while the player process is still running.
                if (!VideoPlayerProcess.HasExited)
                {
                    VideoPlayerProcess.Kill();
                }
            }

            //Release all XT files
            try
            {
                // Runs in its own try so an error while releasing files is reported but does not
                // stop the close.
                _DatabaseClass.ReleaseTempFiles();
            }
            catch (Exception ex)
            {
                // Message and inner exception go into one box, labelled with the method name so
                // the report shows where it came from.
                MessageBox.Show(string.Format("WindowClosing:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs once the window is shown. It hooks WndProc so copied-data and sizing messages reach
        /// this class, then starts any automatic work requested at launch.
        /// </summary>
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
            //Set Taskbar Icon when start from Window Init is finished and Window is displayed
            Application.Current.MainWindow.Dispatcher.BeginInvoke(new Action(() => { Application.Current.MainWindow.ShowInTaskbar = true; }), System.Windows.Threading.DispatcherPriority.ContextIdle);

            //Get a handle for your window
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).Handle);

            //Add a hook that allows you to monitor incoming window messages for your Window
            hwndSource.AddHook(WndProc);

            //Start Startup Worker -> Depending on what we are doing
            if ((_trial == false) && (MainAutomaticWorker != AutomaticWorker.None))
            {
                // Skipped in trial mode or when no file or folder was given at launch.
                // StartupAutomaticWork, unlike InsertAutomaticWork, refuses to run when a case
                // already exists.
                StartupAutomaticWork(); //Important not the insert since the NamedPipe is already in the listening mode and might miss the next messages
            }
        }

        public void WindowMaximizeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }
        /// <summary>
        /// Double-clicking the window icon goes through CloseCommand, so it uses the same close
        /// path as the command.
        /// </summary>
        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Accepts dropped paths only while tab 3 or tab 12 is selected. Existing files go through
        /// AddVideo and folders through AddMoreVideo with recursion switched on. Paths that are
        /// neither are skipped. The loop stops at the first add that returns false, so later
        /// dropped items are not added.
        /// </summary>
        public void DragFile(object sender, DragEventArgs e)
        {
            //Allow dragging of file with correct screen
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if ((MainTabSelectedIndex == 3) || (MainTabSelectedIndex == 12))
                {
                    string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];

                    // The as cast gives null when the payload is not a string array, leaving
                    // nothing to add.
                    if (files == null)
                        return;

                    foreach (var f in files)
                    {
                        if (System.IO.File.Exists(f))
                        {
                            if (!AddVideo(f, false, "", -1, null))
                            {
                                break;
                            }
                        }
                        else if (Directory.Exists(f))
                        {
                            // Set before AddMoreVideo so subfolders of the dropped folder are
                            // included. The flag stays set after the drop.
                            _RecursiveActivatedChecked = true;

                            if (!AddMoreVideo(f))
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same tab test as DragFile, so the cursor shows a drop is accepted only where
        /// DragFile will handle it.
        /// </summary>
        public void DragEnter(object sender, DragEventArgs e)
        {
            if ((MainTabSelectedIndex == 3) || (MainTabSelectedIndex == 12))
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Double-clicking a video entry switches to tab 3, the tab that DragFile and the automatic
        /// work also use for adding videos.
        /// </summary>
        public void ListVideoDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MainTabSelectedIndex = 3;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Command properties are read-only from outside; their values are assigned within the
        /// class and bound by the view.
        /// </summary>
        public ICommand MainWindowClosing { get; private set; }
        public ICommand HelpCommand { get; private set; }
        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }
        public ICommand AddVideoCommand { get; private set; }
        public ICommand AddVideoMoreCommand { get; private set; }
        public ICommand AboutCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }

        public ICommand NewCaseCommand { get; private set; }
        public ICommand CreateCaseCommand { get; private set; }
        public ICommand OpenCaseCommand { get; private set; }
        public ICommand SaveCaseCommand { get; private set; }
        public ICommand SaveCaseAsCommand { get; private set; }
        public ICommand EditCaseCommand { get; private set; }
        public ICommand CancelNewCaseCommand { get; private set; }
        public ICommand EditSaveCommand { get; private set; }
        public ICommand EditCancleCommand { get; private set; }
        public ICommand SegmentOpenVideoCommand { get; private set; }
        public ICommand StartSegmentation { get; private set; }
        public ICommand CancelSegmentation { get; private set; }
        public ICommand ExecuteReportVideoCommand { get; private set; }
        public ICommand RegisterCommand { get; private set; }
        public ICommand TrialStartCommand { get; private set; }
        public ICommand Checkup { get; private set; }
        public ICommand CasePopupClose { get; private set; }
        public ICommand RegisterOpenCommand { get; private set; }
        public ICommand AboutCloseCommand { get; private set; }
        public ICommand AboutOpenCommand { get; private set; }

        public ICommand GeneralSettingSetCommand { get; private set; }
        public ICommand GeneralSettingCancelCommand { get; private set; }
        public ICommand EditMediaTemplateCommand { get; private set; }
        public ICommand SettingsOpenCommand { get; private set; }

        public ICommand GenerateReport { get; private set; }
        public ICommand CancelReport { get; private set; }
        public ICommand ReportSaveFileNameCommand { get; private set; }

        public ICommand PlayCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand ToggleMuteCommand { get; private set; }
        public ICommand PlayItemCommand { get; private set; }
        public ICommand FramePressedCommand { get; private set; }

        public ICommand CloseVideoItemCommand { get; private set; }
        public ICommand SplitFrame { get; private set; }

        public ICommand MergeSceneLeft { get; private set; }
        public ICommand MergeSceneRight { get; private set; }

        public ICommand SceneNameToggleCommand { get; private set; }

        public ICommand StripCopy { get; private set; }
        public ICommand SaveStrip { get; private set; }

        public ICommand MetaCopy { get; private set; }
        public ICommand MetaSave { get; private set; }

        public ICommand EvidenceTextBoxEdited { get; private set; }
        public ICommand FirstFramePage { get; private set; }
        public ICommand BeforeFramePage { get; private set; }
        public ICommand NextFramePage { get; private set; }
        public ICommand LastFramePage { get; private set; }
        public ICommand SingleVideoAdder { get; private set; }
        public ICommand FolderVideoAdder { get; private set; }

        public ICommand SnapDirCommand { get; private set; }
        public ICommand DeleteScene { get; private set; }
        public ICommand ResetFrames { get; private set; }
        public ICommand DeleteFrame { get; private set; }
        public ICommand VideoBoxView { get; private set; }
        public ICommand VideoListView { get; private set; }
        public ICommand SkippedListView { get; private set; }
        public ICommand PluginView { get; private set; }
        public ICommand LoadLic { get; private set; }
        public ICommand RegisterCancelCommand { get; private set; }
        public ICommand FrameInfoCommand { get; private set; }
        public ICommand BulkViewCommand { get; private set; }

        #endregion
        #region Networking
        /// <summary>
        /// Parses one message as CRLF-separated lines whose first line names the command, then
        /// dispatches it. It returns false only when an exception is thrown, and true for handled,
        /// empty and unknown messages alike. For example, NEWITEM followed by CRLF and a path gives
        /// the command NEWITEM, with the path as the second part.
        /// </summary>
        public bool NamedPipeQueue(String SBSendstring)
        {
            try
            {
                /*
                 * This trys its best to run a message although the program is not yet loaded
                 */
                System.Windows.Forms.Application.DoEvents();
                // RemoveEmptyEntries drops blank lines, so a trailing CRLF does not produce an
                // empty last part.
                String[] ArrayParts = SBSendstring.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                String ArrayPartZero = "";

                // An empty or all-blank message leaves the command empty and falls through to the
                // final return true.
                if (ArrayParts.Length > 0)
                {
                    ArrayPartZero = ArrayParts[0];
                }

                if (!String.IsNullOrEmpty(ArrayPartZero))
                {
                    if (ArrayPartZero == "NEWITEM")
                    {
                        //We got a new item (we should open the specified file automatically)
                        if (ArrayParts.Length > 1)
                        {
                            // If the path is neither a file nor a folder, MainAutomaticWorker and
                            // the start paths keep their earlier values, and InsertAutomaticWork
                            // acts on those.
                            if (File.Exists(ArrayParts[1]))
                            {
                                //We got a file
                                _StartFileName = ArrayParts[1];
                                MainAutomaticWorker = AutomaticWorker.File;
                            }
                            else if (Directory.Exists(ArrayParts[1]))
                            {
                                //We got a folder
                                _StartFolderName = ArrayParts[1];
                                MainAutomaticWorker = AutomaticWorker.Directory;
                            }

                            // Runs whether or not a case exists: with no case it creates one
                            // first, otherwise it adds to the open case.
                            InsertAutomaticWork();
                        }

                        //Bring main window forward
                        ShowWindow();
                        // NEWITEM brings the window forward even when no path followed the
                        // command.
                        return true;
                    }
                    else if (ArrayPartZero == "FINALIZE")
                    {
                        // FINALIZE is acknowledged without any action.
                        return true;
                    }
                    else if (ArrayPartZero == "FVRREADY")
                    {
                        //For XWays
                        if (XWAYS == true)
                        {
                            // The XWAYS and UFED flags are checked separately. If both are set,
                            // the UFED values are read last and overwrite the shared properties.
                            XWaysSettingsRead(); //Finally When this is ready we also want to read in all the data from the registry
                        }

                        //For UFED
                        if (UFED == true)
                        {
                            UFEDSettingsRead(); //Finally When this is ready we also want to read in all the data from the registry
                        }

                        return true;
                    }
                    else if (ArrayPartZero == "CASEITEM")
                    {
                        NewCaseItem _NewCaseItem = new NewCaseItem();
                        // FromArray fills the item from the message lines. A case is created only
                        // if none exists yet.
                        _NewCaseItem.FromArray(ArrayParts);

                        PLUGINNewCase(_NewCaseItem);

                        return true;
                    }
                    else if (ArrayPartZero == "PROCESSITEM")
                    {
                        PROCESSITEM _ProcessItem = new PROCESSITEM();
                        _ProcessItem.FromArray(ArrayParts);

                        //Lets check if the file is actually existing
                        if (File.Exists(_ProcessItem.ITEMFILE))
                        {
                            // Items whose file is missing are dropped, but the message still
                            // counts as handled.
                            PLUGINAutomaticWork(_ProcessItem);
                        }

                        return true;
                    }
                }
            }
            catch
            {
                // Any exception during parsing or dispatch makes the caller see false, and the
                // second DoEvents is then skipped.
                return false;
            }

            // Pumps pending window messages again after the command has been handled on this
            // thread.
            System.Windows.Forms.Application.DoEvents();

            return true;
        }
        #endregion
        #region Single_Instance
        /// <summary>
        /// Window hook installed in WindowLoaded. It handles three messages: a request to show this
        /// instance, WM_COPYDATA carrying the same text commands as NamedPipeQueue, and
        /// WM_GETMINMAXINFO for maximizing. Recognized copy-data commands set handled and return 1.
        /// Anything else returns zero with handled left false, so the window's default processing
        /// still runs.
        /// </summary>
        public IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
            {
                ShowWindow();
            }

            if (msg == WinApi.WM_COPYDATA)
            {
                try
                {
                    // lParam points to a COPYDATASTRUCT owned by the sender. lpData is read as a
                    // null-terminated UTF-16 string.
                    WinApi.COPYDATASTRUCT cds = (WinApi.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(WinApi.COPYDATASTRUCT));
                    System.Console.WriteLine(cds.lpData);
                    StringBuilder ArrayStringBack = new StringBuilder(Marshal.PtrToStringUni(cds.lpData));
                    String[] ArrayParts = ArrayStringBack.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    String ArrayPartZero = "";

                    if (ArrayParts.Length > 0)
                    {
                        ArrayPartZero = ArrayParts[0];
                    }

                    if (!String.IsNullOrEmpty(ArrayPartZero))
                    {
                        // The second line is read directly here. A NEWITEM message with no path
                        // throws, and the catch below answers with zero.
                        if (ArrayPartZero == "NEWITEM")
                        {
                            //We got a new item (we should open the specified file automatically)
                            if (File.Exists(ArrayParts[1]))
                            {
                                //We got a file
                                _StartFileName = ArrayParts[1];
                                MainAutomaticWorker = AutomaticWorker.File;
                            }
                            else if (Directory.Exists(ArrayParts[1]))
                            {
                                //We got a folder
                                _StartFolderName = ArrayParts[1];
                                MainAutomaticWorker = AutomaticWorker.Directory;
                            }

                            InsertAutomaticWork();

                            handled = true;
                            return new IntPtr(1);
                        }
                        else if (ArrayPartZero == "FINALIZE")
                        {
                            handled = true;
                            return new IntPtr(1);
                        }
                        else if (ArrayPartZero == "FVRREADY")
                        {

                            // Only the XWays settings are read on this path, regardless of the
                            // XWAYS and UFED flags that NamedPipeQueue checks.
                            XWaysSettingsRead(); //Finally When this is ready we also want to read in all the data from the registry

                            handled = true;
                            return new IntPtr(1);
                        }
                        else if (ArrayPartZero == "CASEITEM")
                        {
                            NewCaseItem _NewCaseItem = new NewCaseItem();
                            _NewCaseItem.FromArray(ArrayParts);

                            PLUGINNewCase(_NewCaseItem);

                            handled = true;
                            return new IntPtr(1);
                        }
                        else if (ArrayPartZero == "PROCESSITEM")
                        {
                            PROCESSITEM _ProcessItem = new PROCESSITEM();
                            _ProcessItem.FromArray(ArrayParts);

                            //Lets check if the file is actually existing
                            if (File.Exists(_ProcessItem.ITEMFILE))
                            {
                                PLUGINAutomaticWork(_ProcessItem);
                            }

                            handled = true;
                            return new IntPtr(1);
                        }
                    }
                }
                catch
                {
                    // Exceptions return zero without setting handled.
                    return IntPtr.Zero;
                }
            }

            if (msg == WinApi.WM_GETMINMAXINFO)
            {
                // Returns zero without setting handled, so the adjusted structure is still passed
                // on to default processing.
                WmGetMinMaxInfo(hwnd, lParam);
                return IntPtr.Zero;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Show the first instance.
        /// This will be called when the user tries to start 
        /// another instance of this program.
        /// </summary>
        public void ShowWindow()
        {
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// Proper maximizing - dependant on the current screen.
        /// </summary>
        /// <see cref="http://www.pinvoke.net/default.aspx/Structures/MINMAXINFO.html"/>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the system's MINMAXINFO out of lParam, fits the maximized position and size
            // to the work area of the monitor nearest the window, and writes the result back.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST makes the call return the closest monitor even when the
            // window lies off every screen.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The max position is relative to the monitor's origin, so it is the offset of the
                // work area inside the monitor. A taskbar 40 pixels high along the top gives y =
                // 40, while x stays 0.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // The max size is the extent of the work area. A 1920 by 1080 monitor with a
                // 40-pixel taskbar gives 1920 by 1040, so a maximized window does not cover the
                // taskbar.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Writing the structure back into lParam is what makes the changes count, because the
            // system reads it after the hook returns.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #endregion
        #region PerformXWork
        /// <summary>
        /// Based on the information we get from the arguments which might be files from windows explorer this launches a batch add
        /// </summary>
        private void StartupAutomaticWork()
        {
            //Only when we have created the case file
            if (CaseExists == false)
            {
                // Creates a new case file, stamps the creation date, stores the case and refreshes
                // it, then switches to tab 3 and adds the file or folder given at launch. Runs
                // only from WindowLoaded. If a case already exists it shows an error instead of
                // adding anything.
                try
                {
                    //Only when we are able to create a new case file we actually perform the work
                    if (_DatabaseClass.CreateNewCaseFile() == true)
                    {
                        if (MainAutomaticWorker == AutomaticWorker.File)
                        {
                            //TabHeader Text and Page                            
                            _caseitem.CreationDate = DateTime.Now.ToShortDateString();
                            _DatabaseClass.AddCaseDB(_caseitem);
                            CaseRefresh();

                            MainTabSelectedIndex = 3;
                            AddVideo(_StartFileName, false, "", -1, null);
                        }
                        else if (MainAutomaticWorker == AutomaticWorker.Directory)
                        {
                            //TabHeader Text and Page                            
                            _caseitem.CreationDate = DateTime.Now.ToShortDateString();
                            _DatabaseClass.AddCaseDB(_caseitem);
                            CaseRefresh();

                            MainTabSelectedIndex = 3;
                            AddMoreVideo(_StartFolderName);
                        }
                    }
                    else
                    {
                        DialogOk dia = new DialogOk(Properties.Resources.Error, Properties.Resources.ERRORCreatingCaseFile, _TabletMode);
                        dia.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    // Errors from creating or storing the case, or from adding the video, end up
                    // here, so the user sees one message and nothing more is added.
                    MessageBox.Show(string.Format("StartupAutomaticWork:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                //Error Message: Trying to Create a new Case
                DialogOk dia = new DialogOk(Properties.Resources.Error, Properties.Resources.ERRORCreatingCaseFileCaseAlreadyExisting, _TabletMode);
                dia.ShowDialog();
            }
        }

        /// <summary>
        /// Based on the information we get from the arguments which might be files from windows explorer this launches a batch add
        /// </summary>
        private void InsertAutomaticWork()
        {
            //Only when we have created the case file
            if (CaseExists == false)
            {
                // Same creation path as StartupAutomaticWork. When a case already exists, though,
                // it adds the file or folder to that case instead of reporting an error, so
                // repeated NEWITEM messages keep feeding the open case.
                try
                {
                    //Only when we are able to create a new case file we actually perform the work
                    if (_DatabaseClass.CreateNewCaseFile() == true)
                    {
                        // If MainAutomaticWorker is None, a new case is still created and stored,
                        // but nothing is added to it.
                        if (MainAutomaticWorker == AutomaticWorker.File)
                        {
                            //TabHeader Text and Page                            
                            _caseitem.CreationDate = DateTime.Now.ToShortDateString();
                            _DatabaseClass.AddCaseDB(_caseitem);
                            CaseRefresh();

                            MainTabSelectedIndex = 3;
                            AddVideo(_StartFileName, false, "", -1, null);
                        }
                        else if (MainAutomaticWorker == AutomaticWorker.Directory)
                        {
                            //TabHeader Text and Page                            
                            _caseitem.CreationDate = DateTime.Now.ToShortDateString();
                            _DatabaseClass.AddCaseDB(_caseitem);
                            CaseRefresh();

                            MainTabSelectedIndex = 3;
                            AddMoreVideo(_StartFolderName);
                        }
                    }
                    else
                    {
                        DialogOk dia = new DialogOk(Properties.Resources.Error, Properties.Resources.ERRORCreatingCaseFile, _TabletMode);
                        dia.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("InsertAutomaticWork:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // No new case here: the item goes straight into the open case on tab 3.
                if (MainAutomaticWorker == AutomaticWorker.File)
                {
                    MainTabSelectedIndex = 3;
                    AddVideo(_StartFileName, false, "", -1, null);
                }
                else if (MainAutomaticWorker == AutomaticWorker.Directory)
                {
                    MainTabSelectedIndex = 3;
                    AddMoreVideo(_StartFolderName);
                }
            }
        }
        #endregion
        #region PerformXTWork
        //This function will be called when we received the CASEITEM
        private void PLUGINNewCase(NewCaseItem NewCaseItemHandle)
        {
            // Held for the whole creation step. PLUGINAutomaticWork takes the same lock, so the
            // two never run at once on different threads.
            lock (_XTlocker)
            {
                // A CASEITEM that arrives when a case already exists is ignored, with no message.
                if (CaseExists == false)
                {
                    try
                    {
                        //Only when we are able to create a new case file we actually perform the work
                        if (_DatabaseClass.CreateNewCaseFile() == true)
                        {
                            //TabHeader Text and Page
                            _caseitem.CreationDate = DateTime.Now.ToShortDateString();
                            // Notes from the message replace the case notes only when they are
                            // non-empty; otherwise the existing notes are kept.
                            if (!String.IsNullOrEmpty(NewCaseItemHandle.NOTES))
                            {
                                _caseitem.Notes = NewCaseItemHandle.NOTES;
                            }
                            _DatabaseClass.AddCaseDB(_caseitem);
                            CaseRefresh();
                            // Set here because PLUGINAutomaticWork adds items only while
                            // CaseExists is true.
                            CaseExists = true;
                        }
                        else
                        {
                            // On failure CaseExists stays false, so later PROCESSITEM messages are
                            // dropped.
                            DialogOk dia = new DialogOk(Properties.Resources.Error, Properties.Resources.ERRORCreatingCaseFile, _TabletMode);
                            dia.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("PLUGINNewCase:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        //This function will be then called when we received normal PROCESSITEM and Case already exists
        private void PLUGINAutomaticWork(PROCESSITEM ProcessItem)
        {
            lock (_XTlocker)
            {
                // Items that arrive before a case exists are dropped silently, so a CASEITEM must
                // come first.
                if (CaseExists == true)
                {
                    // Tab 12 is left as it is; any other tab switches to 3.
                    if ((MainTabSelectedIndex != 3) && (MainTabSelectedIndex != 12))
                    {
                        MainTabSelectedIndex = 3;
                    }

                    try
                    {
                        // The display name is the volume in brackets followed by the full name:
                        // volume Vol1 and name clip.mp4 give [Vol1]clip.mp4. A non-numeric ITEMID
                        // makes Convert.ToInt32 throw, which the catch reports.
                        AddVideo(ProcessItem.ITEMFILE, true, String.Format("[{0}]{1}", ProcessItem.ITEMVOLUME, ProcessItem.ITEMFULLNAME), Convert.ToInt32(ProcessItem.ITEMID), ProcessItem);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("PLUGINAutomaticWork:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Scan the registry for previously user selected entries so we can present the user with the same last settings as before
        /// </summary>
        public void XWaysSettingsRead()
        {
            // Opens the key read-only under the current user. A missing key leaves every setting
            // unchanged.
            Win32.RegistryKey _myRegistryKey = Win32.Registry.CurrentUser.OpenSubKey("Software\\DalbeRio\\Forensic Video Report 5.0\\XTension");

            if (_myRegistryKey != null)
            {
                try
                {
                    // Each value is applied only if present, so absent entries keep the current
                    // setting. The int casts expect DWORD values. A value of another type throws;
                    // the catch below swallows it, and the values after it and the notifications
                    // at the end are skipped.
                    if (_myRegistryKey.GetValue("HHIComboboxIndexScene") != null)
                    {
                        HHIComboboxIndexScene = (int)_myRegistryKey.GetValue("HHIComboboxIndexScene");
                    }

                    if (_myRegistryKey.GetValue("HHIComboboxIndexShot") != null)
                    {
                        HHIComboboxIndexShot = (int)_myRegistryKey.GetValue("HHIComboboxIndexShot");
                    }

                    if (_myRegistryKey.GetValue("HHIComboboxIndexSubShot") != null)
                    {
                        HHIComboboxIndexSubShot = (int)_myRegistryKey.GetValue("HHIComboboxIndexSubShot");
                    }

                    if (_myRegistryKey.GetValue("NabletMotionVectorIndex") != null)
                    {
                        NabletMotionVectorIndex = (int)_myRegistryKey.GetValue("NabletMotionVectorIndex");
                    }

                    if (_myRegistryKey.GetValue("NabletFrameLengthIndex") != null)
                    {
                        NabletFrameLengthIndex = (int)_myRegistryKey.GetValue("NabletFrameLengthIndex");
                    }

                    if (_myRegistryKey.GetValue("NabletSensitivity") != null)
                    {
                        NabletSensitivity = (int)_myRegistryKey.GetValue("NabletSensitivity");
                    }

                    if (_myRegistryKey.GetValue("TimeComboboxIndex") != null)
                    {
                        TimeComboboxIndex = (int)_myRegistryKey.GetValue("TimeComboboxIndex");
                    }

                    if (_myRegistryKey.GetValue("PercentComboboxIndex") != null)
                    {
                        PercentComboboxIndex = (int)_myRegistryKey.GetValue("PercentComboboxIndex");
                    }

                    if (_myRegistryKey.GetValue("PicturesCountIndex") != null)
                    {
                        PicturesCountIndex = (int)_myRegistryKey.GetValue("PicturesCountIndex");
                    }

                    if (_myRegistryKey.GetValue("Segmenttoggle") != null)
                    {
                        // Written to the backing field, not a property, so the toggle
                        // notifications at the end are what update the view.
                        _segmenttoggle = (SegmentToogle)_myRegistryKey.GetValue("Segmenttoggle");
                    }

                    if (_myRegistryKey.GetValue("Reporttoggle") != null)
                    {
                        _reporttoggle = (ReportToogle)_myRegistryKey.GetValue("Reporttoggle");
                    }

                    if (_myRegistryKey.GetValue("MediaInfoFileIndex") != null)
                    {
                        // Also written straight to the field, and no notification is raised for it
                        // in this method.
                        _MediaInfoFileIndex = (int)_myRegistryKey.GetValue("MediaInfoFileIndex");
                    }

                    if (_myRegistryKey.GetValue("ReportNotes") != null)
                    {
                        // Stored as an int: 0 means false and any other number means true.
                        if ((int)_myRegistryKey.GetValue("ReportNotes") == 0)
                        {
                            ReportNotes = false;
                        }
                        else
                        {
                            ReportNotes = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportShortFileInfo") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportShortFileInfo") == 0)
                        {
                            ReportShortFileInfo = false;
                        }
                        else
                        {
                            ReportShortFileInfo = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportMediainfo") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportMediainfo") == 0)
                        {
                            ReportMediainfo = false;
                        }
                        else
                        {
                            ReportMediainfo = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportScenes") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportScenes") == 0)
                        {
                            ReportScenes = false;
                        }
                        else
                        {
                            ReportScenes = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("HHISceneSeparateChecked") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("HHISceneSeparateChecked") == 0)
                        {
                            HHISceneSeparateChecked = false;
                        }
                        else
                        {
                            HHISceneSeparateChecked = true;
                        }
                    }

                    // Raised once after all reads, because the toggles were set through their
                    // fields. These six names cover the report and segment toggle bindings.
                    OnPropertyChanged("ReportToggleShort");
                    OnPropertyChanged("ReportToggleFull");
                    OnPropertyChanged("SegmentTogglePercent");
                    OnPropertyChanged("SegmentToggleTime");
                    OnPropertyChanged("SegmentToggleContent");
                    OnPropertyChanged("SegmentToggleContentNablet");
                }
                catch (Exception)
                {
                    //Since we just scan the registry ignore all NULL errors and others
                }
            }
        }

        /// <summary>
        /// Scan the registry for previously user selected entries so we can present the user with the same last settings as before
        /// </summary>
        public void UFEDSettingsRead()
        {
            // Reads the same value names under the same rules as XWaysSettingsRead, but from its
            // own subkey, so each plugin keeps its own last-used settings.
            Win32.RegistryKey _myRegistryKey = Win32.Registry.CurrentUser.OpenSubKey("Software\\DalbeRio\\Forensic Video Report 5.0\\UFEDPlugin");

            if (_myRegistryKey != null)
            {
                try
                {
                    if (_myRegistryKey.GetValue("HHIComboboxIndexScene") != null)
                    {
                        HHIComboboxIndexScene = (int)_myRegistryKey.GetValue("HHIComboboxIndexScene");
                    }

                    if (_myRegistryKey.GetValue("HHIComboboxIndexShot") != null)
                    {
                        HHIComboboxIndexShot = (int)_myRegistryKey.GetValue("HHIComboboxIndexShot");
                    }

                    if (_myRegistryKey.GetValue("HHIComboboxIndexSubShot") != null)
                    {
                        HHIComboboxIndexSubShot = (int)_myRegistryKey.GetValue("HHIComboboxIndexSubShot");
                    }

                    if (_myRegistryKey.GetValue("NabletMotionVectorIndex") != null)
                    {
                        NabletMotionVectorIndex = (int)_myRegistryKey.GetValue("NabletMotionVectorIndex");
                    }

                    if (_myRegistryKey.GetValue("NabletFrameLengthIndex") != null)
                    {
                        NabletFrameLengthIndex = (int)_myRegistryKey.GetValue("NabletFrameLengthIndex");
                    }

                    if (_myRegistryKey.GetValue("NabletSensitivity") != null)
                    {
                        NabletSensitivity = (int)_myRegistryKey.GetValue("NabletSensitivity");
                    }

                    if (_myRegistryKey.GetValue("TimeComboboxIndex") != null)
                    {
                        TimeComboboxIndex = (int)_myRegistryKey.GetValue("TimeComboboxIndex");
                    }

                    if (_myRegistryKey.GetValue("PercentComboboxIndex") != null)
                    {
                        PercentComboboxIndex = (int)_myRegistryKey.GetValue("PercentComboboxIndex");
                    }

                    if (_myRegistryKey.GetValue("PicturesCountIndex") != null)
                    {
                        PicturesCountIndex = (int)_myRegistryKey.GetValue("PicturesCountIndex");
                    }

                    if (_myRegistryKey.GetValue("Segmenttoggle") != null)
                    {
                        _segmenttoggle = (SegmentToogle)_myRegistryKey.GetValue("Segmenttoggle");
                    }

                    if (_myRegistryKey.GetValue("Reporttoggle") != null)
                    {
                        _reporttoggle = (ReportToogle)_myRegistryKey.GetValue("Reporttoggle");
                    }

                    if (_myRegistryKey.GetValue("MediaInfoFileIndex") != null)
                    {
                        _MediaInfoFileIndex = (int)_myRegistryKey.GetValue("MediaInfoFileIndex");
                    }

                    if (_myRegistryKey.GetValue("ReportNotes") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportNotes") == 0)
                        {
                            ReportNotes = false;
                        }
                        else
                        {
                            ReportNotes = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportShortFileInfo") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportShortFileInfo") == 0)
                        {
                            ReportShortFileInfo = false;
                        }
                        else
                        {
                            ReportShortFileInfo = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportMediainfo") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportMediainfo") == 0)
                        {
                            ReportMediainfo = false;
                        }
                        else
                        {
                            ReportMediainfo = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("ReportScenes") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("ReportScenes") == 0)
                        {
                            ReportScenes = false;
                        }
                        else
                        {
                            ReportScenes = true;
                        }
                    }

                    if (_myRegistryKey.GetValue("HHISceneSeparateChecked") != null)
                    {
                        if ((int)_myRegistryKey.GetValue("HHISceneSeparateChecked") == 0)
                        {
                            HHISceneSeparateChecked = false;
                        }
                        else
                        {
                            HHISceneSeparateChecked = true;
                        }
                    }

                    OnPropertyChanged("ReportToggleShort");
                    OnPropertyChanged("ReportToggleFull");
                    OnPropertyChanged("SegmentTogglePercent");
                    OnPropertyChanged("SegmentToggleTime");
                    OnPropertyChanged("SegmentToggleContent");
                    OnPropertyChanged("SegmentToggleContentNablet");
                }
                catch (Exception)
                {
                    //Since we just scan the registry ignore all NULL errors and others
                }
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Load License and Cancel Command
        /// </summary>
        public void ExecuteLoadLic()
        {
            // Lets the user pick a license file and takes its entire text as the license key;
            // registration happens later in ExecuteRegister. Cancelling the dialog leaves the key
            // unchanged. Any error while reading is swallowed with no message.
            try
            {
                System.Windows.Forms.OpenFileDialog savedialog = new System.Windows.Forms.OpenFileDialog();

                // The filter shows only files ending in .lic.
                savedialog.Filter = "*.lic|*.lic";
                savedialog.Title = "*.lic";
                if (savedialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string artText = System.IO.File.ReadAllText(savedialog.FileName);
                    _licensekey = artText;
                    // Notifies the bound key field so the loaded text appears before the user
                    // registers.
                    OnPropertyChanged("LicenseKey");
                }
            }
            catch
            {

            }

        }
        public void ExecuteTrialStart()
        {
            // Starts the trial, clears _exit so the session carries on, and moves to tab 0.
            Reg.TrialStart();
            _exit = false;
            MainTabSelectedIndex = 0;
        }
        public void ExecuteRegister()
        {
            // The key is whatever was typed or loaded by ExecuteLoadLic. On success the examiner
            // name and email come from Reg and trial mode ends. On failure the tab does not change
            // and a warning is shown.
            if (Reg.SetRegistration(_licensekey) == true)
            {
                // Tab 7 is also where ExecuteRegisterCancelCommand returns to.
                MainTabSelectedIndex = 7;
                _Owner1 = Reg.ExaminerString;
                _Owner2 = Reg.ExaminerEmailString;
                OnPropertyChanged("Owner1");
                OnPropertyChanged("Owner2");
                _trial = false;
                _exit = false;
            }
            else
            {
                //Error Message: Not Successfull -> Warning!!!
                DialogOk dia = new DialogOk(Properties.Resources.RegistrationNotSucessfullCaption, Properties.Resources.YourRegistrationInformationWarning, _TabletMode);
                dia.ShowDialog();
            }
        }
        public void ExecuteRegisterOpenCommand()
        {
            // Set before notifying, so the three visibility bindings below read the new state when
            // they refresh.
            _changeLic = true;

            OnPropertyChanged("TrialStartExitVisibility");
            OnPropertyChanged("ChangeLic");
            OnPropertyChanged("TrialStartVisibility");

            // Tab 8 is left again through ExecuteRegisterCancelCommand, which returns to tab 7.
            MainTabSelectedIndex = 8;
        }
        public void ExecuteRegisterCancelCommand()
        {
            MainTabSelectedIndex = 7;
        }
        public void ExecuteAboutCloseCommand()
        {
            // Returns to the tab saved in LicensManagmentSaver, cast to its numeric index.
            MainTabSelectedIndex = (int)LicensManagmentSaver;
        }
        #endregion
    }
}
