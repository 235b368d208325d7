/*
 * Runs the main window of a video stabilizing tool. It takes a video path from the command line,
 * sets trial mode through Register, loads the video into a VideoStabilizer and runs analysis,
 * playback and export, each on its own worker thread. Each thread attaches progress handlers,
 * calls one engine method, detaches them and resets the UI state it used. The three handlers copy
 * engine progress to the UI through the dispatcher captured at construction and raise the property
 * changes the view binds to. In trial mode a static helper stamps a scaled text watermark on each
 * frame, and two helpers send data to local named-pipe services.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using System.Windows.Threading;
using System.Windows.Media;

using FenreVik.Properties;
using FenreVik.Model;

using opencvewf;
using EWF.NetNamedPipeBinding.Interfaces;
using System.ServiceModel;
using System.Diagnostics.CodeAnalysis;

namespace FenreVik.ViewModel
{
    /// <summary>
    /// The view model of the main window.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Set by the constructor when an argument equals "ELVEMEX"; nothing else in this class
        /// changes it.
        /// </summary>
        private bool ELVEMEXStart = false;

        /// <summary>
        /// Dispatcher of the thread that built the view model. Every worker-thread update to bound
        /// state is marshalled through it with Invoke, which waits until the UI thread has run the
        /// delegate.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// Each thread field holds the most recent thread started for that job. A new Thread object
        /// replaces it every time the job starts.
        /// </summary>
        private Thread EncodeVideoThread;
        private Thread AnalyseVideoThread;
        private Thread ExportVideoThread;

        /// <summary>
        /// Engine for the loaded video. ExecuteLoadVideo recreates it, and the worker threads and
        /// commands call into it, checking for null only in the command paths.
        /// </summary>
        public VideoStabilizer VideoStabilizerClass;

        /// <summary>
        /// Its setter raises no change notification, so the window methods raise MainWindowState
        /// themselves after changing it.
        /// </summary>
        private WindowState _MainWindowState;
        public bool CloseHandlerHandeled; // Is Closing event already handled?

        /// <summary>
        /// Together with _ShowExport and _ShowAnalyse, these flags back the Show* visibility
        /// properties. Controls appear after analysis, and the export panel shows while an export
        /// thread runs.
        /// </summary>
        private bool _ShowControl = false;
        private bool _ShowExport = false;

        /// <summary>
        /// Percentages from 0 to 100 computed by the progress handlers, and reset to 0 when their
        /// job ends.
        /// </summary>
        private int _AnalysePosition;
        private int _ExportPosition;

        /// <summary>
        /// Latest frame from the engine, with the trial watermark already applied when _trial is
        /// set. It is cleared when playback ends.
        /// </summary>
        private Bitmap _SnapImage;

        /// <summary>
        /// _IsPlaying drives the play/pause buttons. _IsRunning is true from the start of the
        /// playback thread until VideoPlay returns, so Play knows whether to start a thread or only
        /// unpause.
        /// </summary>
        private bool _IsPlaying;
        private bool _IsRunning;

        /// <summary>
        /// _VideoPosition is a playback percentage. _CurrentDuration and _CurrentPosition are
        /// milliseconds, as the Duration and TimeStamp getters read them.
        /// </summary>
        private int _VideoPosition;
        private int _CurrentDuration;
        private int _CurrentPosition;

        /// <summary>
        /// Crop border passed to VideoPlay and VideoStabilizedSave when those jobs start, and
        /// forwarded live by the CropBorderSize setter.
        /// </summary>
        private int _CropBorderSize = 0;

        /// <summary>
        /// Chosen by the question in ExportVideo: 0 when the user answers Yes, 1 otherwise. It is
        /// passed unchanged to VideoStabilizedSave.
        /// </summary>
        private int YUVEXPORT = 0;

        // Save Dialog
        private System.Windows.Forms.SaveFileDialog SFD = new System.Windows.Forms.SaveFileDialog();

        //Window Elements
        private string _MainWindoMaximizeBox = "☐";

        /// <summary>
        /// Default export target in the user's Videos folder. It seeds the save dialog once in the
        /// constructor.
        /// </summary>
        private string _RecordFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos) + "\\Stabilized.avi";
        private string _VideoFile = "";

        /// <summary>
        /// Analysis panel is visible from the start and hidden when the analysis thread finishes.
        /// </summary>
        private bool _ShowAnalyse = true;
        /// <summary>
        /// Stabilization on/off state. ExecuteActivateCommand toggles it, and
        /// EncodeVideoThreadFunction passes it to VideoPlay as 1 or 0.
        /// </summary>
        private bool _isActivated = true;

        private Register Reg = new Register();

        /// <summary>
        /// Starts as true and is settled in the constructor from the Register checks.
        /// </summary>
        private bool _trial = true;

        #region Constructor
        public MainWindowViewModel(string[] args)
        {
            // Any argument equal to "ELVEMEX" marks a start from the host application. Any argument
            // that is an existing file becomes the video; the last one wins.
            if (args.Length > 0)
            {
                // Each argument is tested for both cases independently, so one argument could set
                // the flag and also be taken as the file if such a file exists.
                foreach (string arg in args)
                {
                    if (arg == "ELVEMEX")
                    {
                        this.ELVEMEXStart = true;
                    }
                    if( File.Exists(arg) )
                    {
                        _VideoFile = arg;
                    }
                }
            }

            // Must run on the UI thread, because every later Invoke from the worker threads
            // targets this dispatcher.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Each command ignores its parameter and calls the matching Execute method. They are
            // built here so the view can bind before the window loads.
            MinimizeCommand = new RelayCommand(param => this.ExecuteMinimizeCommand());
            MaximizeCommand = new RelayCommand(param => this.ExecuteMaximizeCommand());
            PauseCommand = new RelayCommand(param => this.ExecutePauseCommand());
            PlayCommand = new RelayCommand(param => this.ExecutePlayCommand());
            ActivateCommand = new RelayCommand(param => this.ExecuteActivateCommand());
            ExportCommand = new RelayCommand(param => this.ExecuteExportCommand());

            // A close request releases the engine through ExecuteCloseCommand, the same as the
            // WindowClosing handler does.
            RequestClose += ExecuteCloseCommand;

            // The same SaveFileDialog instance is reused for every export, so it reopens with the
            // last chosen file name and this filter.
            SFD.FileName = _RecordFileName;
            SFD.Filter = Resources.SFDFilter;

            // AlwaysRegistered is checked first and turns trial mode off. Otherwise a true
            // CheckTrial keeps trial mode, and if neither is true the application is asked to shut
            // down.
            if( Reg.AlwaysRegistered() )
            {
                _trial = false;
            }
            else if ( Reg.CheckTrial() )
            {
                _trial = true;
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
        #endregion // Constructor

        #region Properties

        #region Window Properties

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

        /// <summary>
        /// Besides storing the value, the setter pushes it to an existing engine at once, so a
        /// change during playback takes effect without restarting.
        /// </summary>
        public int CropBorderSize
        {
            get { return _CropBorderSize; }
            set {
                _CropBorderSize = value;
                if( VideoStabilizerClass != null )
                {
                    VideoStabilizerClass.CropSizeChange(_CropBorderSize);
                }
            }
        }

        #endregion Window Properties

        #region Title Properties

        public string ELVEMEXTitle
        {
            get
            {
                return "VideoStabilizer Plugin - " + "Forensic Video Report";
            }
        }

        #endregion Title Properties

        #region Control Properties

        /// <summary>
        /// Hidden keeps the layout space of the controls while they are invisible, unlike Collapsed
        /// used by IsTrial, IsPlaying and IsPaused.
        /// </summary>
        public Visibility ShowControl
        {
            get
            {
                if (_ShowControl)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility ShowAnalyse
        {
            get
            {
                if (_ShowAnalyse)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility ShowExport
        {
            get
            {
                if (_ShowExport)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Returns Visible only when _trial is false, and Collapsed in trial mode.
        /// </summary>
        public Visibility IsTrial
        {
            get
            {
                if (!_trial)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Converts the GDI+ bitmap to a WPF BitmapImage by saving it as JPEG into memory. A new
        /// image is built on every read, and an empty BitmapImage is returned when no frame is
        /// held.
        /// </summary>
        public BitmapImage SnapImage
        {
            get
            {
                BitmapImage Snap = new BitmapImage();
                using (MemoryStream memory = new MemoryStream())
                {
                    if (_SnapImage == null) return Snap;
                    _SnapImage.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                    memory.Position = 0;
                    Snap.BeginInit();
                    Snap.StreamSource = memory;
                    // OnLoad decodes the whole stream during EndInit, which is required because
                    // the MemoryStream is disposed when the using block ends.
                    Snap.CacheOption = BitmapCacheOption.OnLoad;
                    Snap.EndInit();
                }
                return Snap;
            }
        }

        /// <summary>
        /// IsPlaying and IsPaused are exact opposites of _IsPlaying, so exactly one of the play and
        /// pause buttons is visible at any time.
        /// </summary>
        public Visibility IsPlaying
        {
            get
            {
                if (_IsPlaying)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility IsPaused
        {
            get
            {
                if (!_IsPlaying)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns a brush from one colour when stabilization is active and from a second colour
        /// when it is off. A new brush is converted from the string on each read.
        /// </summary>
        public System.Windows.Media.Brush IsActivated
        {
            get
            {
                if (_isActivated)
                {
                    BrushConverter bc = new BrushConverter();
                    return (System.Windows.Media.Brush)bc.ConvertFrom("#FFFFFFFF");
                }
                else
                {
                    BrushConverter bc = new BrushConverter();
                    return (System.Windows.Media.Brush)bc.ConvertFrom("#99B6BCCF");
                }
            }
        }

        #endregion Control Properties

        #region Video Properties

        public int VideoPosition
        {
            get
            {
                return _VideoPosition;
            }
            set
            {
                _VideoPosition = value;
                OnPropertyChanged("VideoPosition");
            }
        }

        public int AnalysePosition
        {
            get
            {
                return _AnalysePosition;
            }
            set
            {
                _AnalysePosition = value;
                OnPropertyChanged("AnalysePosition");
            }
        }

        public int ExportPosition
        {
            get
            {
                return _ExportPosition;
            }
            set
            {
                _ExportPosition = value;
                OnPropertyChanged("ExportPosition");
            }
        }

        /// <summary>
        /// Adds the millisecond count to DateTime tick zero and prints the time of day. For
        /// example, 3,725,000 ms gives 01:02:05. Because only HH:mm:ss is printed, 25 hours
        /// (90,000,000 ms) shows as 01:00:00.
        /// </summary>
        public string Duration
        {
            get
            {
                DateTime x = new DateTime(0);
                x = x.AddMilliseconds(_CurrentDuration);
                return string.Format("{0:HH:mm:ss}", x);
            }
        }

        /// <summary>
        /// Same conversion as Duration, applied to the current playback position in milliseconds.
        /// </summary>
        public string TimeStamp
        {
            get
            {
                DateTime x = new DateTime(0);
                x = x.AddMilliseconds(_CurrentPosition);
                return string.Format("{0:HH:mm:ss}", x);
            }
        }

        #endregion Video Properties

        #endregion // Properties

        #region Commands

        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }
        public ICommand PauseCommand { get; private set; }
        public ICommand PlayCommand { get; private set; }
        public ICommand ActivateCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        #endregion

        #region Method Bindings
        
        /// <summary>
        /// Hooked to the window's Loaded event. It loads the engine first and then starts the
        /// background analysis, which needs the engine that ExecuteLoadVideo creates.
        /// </summary>
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_VideoFile == "")
                {
                    this.CloseCommand.Execute(null);
                }

                ExecuteLoadVideo();

                AnalyseVideo();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("WindowLoaded:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Hooked to the Closing event. It releases the engine and then blocks the UI thread for
        /// 250 ms before closing continues.
        /// </summary>
        public void WindowClosing(object sender, CancelEventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        /// <summary>
        /// Double-clicking the window icon closes the window through the inherited CloseCommand.
        /// </summary>
        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.CloseCommand.Execute(null);
        }

        public void WindowMaximizeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }
        #endregion // Method Bindings

        #region Window Methods

        public void ExecuteMinimizeCommand()
        {
            MainWindowState = WindowState.Minimized;
            OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// Toggles only between Normal and Maximized and swaps the glyph to match. In the Minimized
        /// state neither branch runs, but both notifications are still raised.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            if (MainWindowState == WindowState.Normal)
            {
                MainWindowState = WindowState.Maximized;
                MainWindoMaximizeBox = "❐";
            }
            else if (MainWindowState == WindowState.Maximized)
            {
                MainWindowState = WindowState.Normal;
                MainWindoMaximizeBox = "☐";
            }
            OnPropertyChanged("MainWindowState");
            OnPropertyChanged("MainWindoMaximizeBox");
        }

        /// <summary>
        /// Subscribed to RequestClose in the constructor. It mirrors WindowClosing: Release on the
        /// engine, then a 250 ms pause.
        /// </summary>
        private void ExecuteCloseCommand(object sender, EventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        /// <summary>
        /// Releases and disposes any previous engine before creating a new one and initialising it
        /// with _VideoFile. An exception is reported in a message box and not rethrown, so
        /// WindowLoaded continues to AnalyseVideo.
        /// </summary>
        private void ExecuteLoadVideo()
        {
            try
            {
                if (VideoStabilizerClass != null)
                {
                    VideoStabilizerClass.Release();
                    VideoStabilizerClass.Dispose();
                }

                VideoStabilizerClass = new VideoStabilizer();
                VideoStabilizerClass.VideoStabilizerInit(_VideoFile);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteLoadVideo:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        private void AnalyseVideo()
        {
            // Analysis runs on a separate thread so the UI thread stays free to process the Invoke
            // calls made by the progress handlers.
            AnalyseVideoThread = new Thread(() => AnalyseVideoThreadFunction());
            AnalyseVideoThread.Name = "AnalyseVideoThread";
            AnalyseVideoThread.Start();
        }

        /// <summary>
        /// Both handlers are attached only around the VideoAnalyse call, so frames from the
        /// analysis also reach the preview. They are detached by building new delegates, which
        /// works because delegate equality compares target and method.
        /// </summary>
        private void AnalyseVideoThreadFunction()
        {
            try
            {
                VideoStabilizerClass.GotFrameStabilized += new EventHandler(this.StabilizerFrameState);
                VideoStabilizerClass.StabilizerAnalysingUpdated += new EventHandler(this.StabilizerAnalysingState);
                VideoStabilizerClass.VideoAnalyse();
                VideoStabilizerClass.StabilizerAnalysingUpdated -= new EventHandler(this.StabilizerAnalysingState);
                VideoStabilizerClass.GotFrameStabilized -= new EventHandler(this.StabilizerFrameState);

                // After analysis the progress bar returns to 0, the playback controls appear and
                // the analysis panel is hidden. These changes run on the UI thread.
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    _AnalysePosition = 0;
                    OnPropertyChanged("AnalysePosition");

                    _ShowControl = true;
                    OnPropertyChanged("ShowControl");

                    _ShowAnalyse = false;
                    OnPropertyChanged("ShowAnalyse");

                }));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("AnalyseVideoThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion Window Methods

        #region Control Methods

        /// <summary>
        /// Clears the playing flag and updates both buttons before pausing the engine, so the UI
        /// reflects the pause even when no engine exists.
        /// </summary>
        private void ExecutePauseCommand()
        {
            _IsPlaying = false;
            OnPropertyChanged("IsPlaying");
            OnPropertyChanged("IsPaused");

            if( VideoStabilizerClass != null )
            {
                VideoStabilizerClass.Pause();
            }
        }

        /// <summary>
        /// The first Play, or any Play after playback has finished, starts a new playback thread
        /// through EncodeVideo. While a playback thread is still running, Play only unpauses the
        /// engine.
        /// </summary>
        private void ExecutePlayCommand()
        {
            try
            {
                if (!_IsRunning)
                {
                    _IsPlaying = true;
                    OnPropertyChanged("IsPlaying");
                    OnPropertyChanged("IsPaused");
                    EncodeVideo();
                }
                else
                {
                    _IsPlaying = true;
                    OnPropertyChanged("IsPlaying");
                    OnPropertyChanged("IsPaused");

                    if (VideoStabilizerClass != null)
                    {
                        VideoStabilizerClass.UnPause();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExecutePlayCommand:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Releases the engine but keeps the reference. Only ExecuteLoadVideo disposes and replaces
        /// it.
        /// </summary>
        private void ExecuteStopCommand()
        {
            try
            {
                if (VideoStabilizerClass != null)
                {
                    VideoStabilizerClass.Release();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }

        }

        private void EncodeVideo()
        {
            EncodeVideoThread = new Thread(() => EncodeVideoThreadFunction());
            EncodeVideoThread.Name = "EncodeVideoThread";
            // _IsRunning is set before the thread starts, so a second Play arriving immediately
            // goes down the unpause path and does not start another thread.
            _IsRunning = true;
            EncodeVideoThread.Start();
        }

        /// <summary>
        /// Attaches the frame handler for the duration of VideoPlay. The activation flag and crop
        /// border are read once when playback starts; later changes reach the engine only through
        /// StabilizeON/OFF and CropSizeChange.
        /// </summary>
        private void EncodeVideoThreadFunction()
        {
            try
            {
                VideoStabilizerClass.GotFrameStabilized += new EventHandler(this.StabilizerFrameState);

                int _activated = 0;
                if (_isActivated) _activated = 1;

                VideoStabilizerClass.VideoPlay(_activated, _CropBorderSize);

                VideoStabilizerClass.GotFrameStabilized -= new EventHandler(this.StabilizerFrameState);

                // Once VideoPlay returns, the running and playing flags, the preview frame and the
                // position are reset on the UI thread, so the next Play starts a fresh thread.
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    _IsRunning = false;
                    _IsPlaying = false;

                    OnPropertyChanged("IsPlaying");
                    OnPropertyChanged("IsPaused");

                    _SnapImage = null;
                    OnPropertyChanged("SnapImage");

                    _VideoPosition = 0;
                    OnPropertyChanged("VideoPosition");
                }));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("EncodeVideoThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        } 

        #endregion // Control Methods

        #region Video Methods
        /// <summary>
        /// Flips _isActivated and tells an existing engine to switch stabilization. The flag
        /// changes even without an engine and is then used at the next playback start.
        /// </summary>
        private void ExecuteActivateCommand()
        {
            try
            {
                if (_isActivated)
                {
                    _isActivated = false;
                    if (VideoStabilizerClass != null)
                    {
                        VideoStabilizerClass.StabilizeOFF();
                    }
                }
                else
                {
                    _isActivated = true;
                    if (VideoStabilizerClass != null)
                    {
                        VideoStabilizerClass.StabilizeON();
                    }
                }
                OnPropertyChanged("IsActivated");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteActivateCommand:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        private void ExecuteExportCommand()
        {
            // While an export is in progress (_ShowExport is true) the command does nothing, so
            // only one export thread runs at a time. Cancelling the dialog also does nothing.
            if (_ShowExport) return;
            if (SFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportVideo(SFD.FileName);
            }
        }

        /// <summary>
        /// Order matters here: the export panel is shown and YUVEXPORT is chosen on the UI thread
        /// before the thread starts, so the thread reads the final choice.
        /// </summary>
        private void ExportVideo(string ExportFileName)
        {
            try
            {
                ExportVideoThread = new Thread(() => ExportVideoThreadFunction(ExportFileName));
                ExportVideoThread.Name = "ExportVideoThread";
                _ShowExport = true;
                OnPropertyChanged("ShowExport");


                string str1 = Properties.Resources.YUVQuestion;
                string str2 = Properties.Resources.YUVCaption;

                System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(str1, str2, buttons);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    YUVEXPORT = 0;
                }
                else
                {
                    YUVEXPORT = 1;
                }


                ExportVideoThread.Start();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExportVideo:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reports save progress through SaveStabilizedProgressState while VideoStabilizedSave
        /// runs, then hides the export panel and resets its bar.
        /// </summary>
        private void ExportVideoThreadFunction(string ExportFileName)
        {
            try
            {
                VideoStabilizerClass.SaveStabilizedProgress += new EventHandler(this.SaveStabilizedProgressState);
                VideoStabilizerClass.VideoStabilizedSave(ExportFileName, _CropBorderSize, YUVEXPORT);
                VideoStabilizerClass.SaveStabilizedProgress -= new EventHandler(this.SaveStabilizedProgressState);

                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    _ExportPosition = 0;
                    OnPropertyChanged("ExportPosition");

                    _ShowExport = false;
                    OnPropertyChanged("ShowExport");
                }));
            }
            catch (Exception ex)
            {
                // On failure the same UI reset runs before the error box, so the export panel does
                // not stay visible and ExecuteExportCommand accepts a new export.
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    _ExportPosition = 0;
                    OnPropertyChanged("ExportPosition");

                    _ShowExport = false;
                    OnPropertyChanged("ShowExport");
                }));
                System.Windows.MessageBox.Show(String.Format("ExportVideoThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion // Video Methods

        #region Delegate Functions

        /// <summary>
        /// The sender is cast to opencveventhandler to read the progress values. The percentage
        /// uses integer division, so Progress 37 of ProgressMax 150 gives 3700 / 150 = 24. A
        /// Progress above ProgressMax leaves the old value but still raises the change.
        /// </summary>
        public void StabilizerAnalysingState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler Stabilizer = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    if (Stabilizer.Progress <= Stabilizer.ProgressMax)
                    {
                        _AnalysePosition = ((Stabilizer.Progress * 100) / (Stabilizer.ProgressMax));
                    }
                    OnPropertyChanged("AnalysePosition");

                    _CurrentDuration = Stabilizer.duration;
                    OnPropertyChanged("Duration");

                    // DoEvents pumps pending Windows Forms messages while this delegate runs on
                    // the UI thread.
                    System.Windows.Forms.Application.DoEvents();

                }));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("StabilizerAnalysingState:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs for each stabilized frame during analysis and playback. It stores the frame,
        /// optionally watermarks it, updates the percentage with the same integer formula as
        /// analysis, and copies duration and position in milliseconds for the time labels.
        /// </summary>
        public void StabilizerFrameState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler Stabilizer = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    _SnapImage = Stabilizer.StabilizedFrame;

                    // The starting font size depends on whether the current culture's language is
                    // "en". TextOverlay then rescales the font from the measured text, so this
                    // size acts mainly as a starting point.
                    if( _trial )
                    {
                        float ffs;
                        if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en")
                        {
                            ffs = float.Parse("2");
                        }
                        else
                        {
                            ffs = float.Parse("1,7");
                        }
                        
                        System.Drawing.Font font = new System.Drawing.Font("Impact", ffs);
                        System.Drawing.Color color = System.Drawing.Color.White;

                        // The trial watermark is the text "TRIAL" in white, centred, with partial
                        // alpha and a shadow, and sized to cover about 70% of the frame area.
                        _SnapImage = TextOverlay(_SnapImage, "TRIAL", font, color, true, true, System.Drawing.ContentAlignment.MiddleCenter, 0.7f);
                    }

                    OnPropertyChanged("SnapImage");

                    if (Stabilizer.Progress <= Stabilizer.ProgressMax)
                    {
                        _VideoPosition = ((Stabilizer.Progress * 100) /
                            (Stabilizer.ProgressMax));
                    }

                    _CurrentDuration = Stabilizer.duration;
                    _CurrentPosition = Stabilizer.currentposition;

                    OnPropertyChanged("VideoPosition");
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("TimeStamp");

                    System.Windows.Forms.Application.DoEvents();

                }));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("StabilizerFrameState:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Converts SaveProgress and SaveProgressMax to a 0 to 100 percentage for the export bar
        /// with the same guarded integer division used for analysis.
        /// </summary>
        public void SaveStabilizedProgressState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler Stabilizer = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    if (Stabilizer.SaveProgress <= Stabilizer.SaveProgressMax)
                    {
                        _ExportPosition = ((Stabilizer.SaveProgress * 100) / (Stabilizer.SaveProgressMax));
                    }
                    OnPropertyChanged("ExportPosition");

                    System.Windows.Forms.Application.DoEvents();

                }));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("SaveStabilizedProgressState:\r\nMessage: {0}\r\n InnerException: {1}",
                    ex.Message, ex.InnerException),
                    FenreVik.Properties.Resources.Error, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion // Delegate Functions

        #region Internal Video Functions

        /// Function to add overlays over an image.
        ///
        public static Bitmap TextOverlay(System.Drawing.Image img, string OverlayText, System.Drawing.Font OverlayFont, System.Drawing.Color OverlayColor, bool AddAlpha, bool AddShadow, System.Drawing.ContentAlignment Position, float PercentFill)
        {
            //Only add overlays if there is a valid string, and a valid percent to write
            if (OverlayText != null && OverlayText.Length > 0 && PercentFill > 0)
            {
                //create bitmap of image
                Bitmap dest = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                //create graphics object to allow drawing
                Graphics g = Graphics.FromImage(dest);
                //Draw the source image to the output
                g.DrawImage(img, 0, 0);

                //creating text brush, partly transparent if requested
                int Alpha = 255;
                // With AddAlpha the text is drawn at alpha 180 of 255; without it the text is
                // opaque.
                if (AddAlpha)
                {
                    Alpha = 180;
                }
                System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(Alpha, OverlayColor));
                System.Drawing.StringFormat strFormat = System.Drawing.StringFormat.GenericTypographic;
                //Do an initial estimate of the text bounds
                System.Drawing.SizeF BoundingBox = g.MeasureString(OverlayText, OverlayFont, 100000, strFormat);
                // Scales the font so the text area becomes PercentFill of the image area. Area
                // grows with the square of the font size, hence the square root. For example, a
                // 640x480 image with 0.7 fill and a first measure of 40x20 gives sqrt(215040 /
                // 800), about 16.4, so a size 2 font becomes about 32.8.
                float ScaleFactor = (float)System.Math.Sqrt((img.Width * img.Height) * PercentFill / (BoundingBox.Width * BoundingBox.Height));
                System.Drawing.FontStyle NewStyle = (System.Drawing.FontStyle)(OverlayFont.Style);
                System.Drawing.Font EstimatedFont = new System.Drawing.Font(OverlayFont.FontFamily, OverlayFont.Size * ScaleFactor, NewStyle);
                System.Console.WriteLine(string.Format("Starting Zoom: {0}, Font Size: {1}, Alpha: {2}", ScaleFactor, EstimatedFont.Size, Alpha));


                int charactersFitted, linesFilled;
                // sqrt(PercentFill) is the share of the width and the height the text may use,
                // about 0.837 for 0.7. The box is 0.837 of the image width, while its height limit
                // is 1.5 times the image height.
                float AreaGrowthEstimate = (float)System.Math.Sqrt(PercentFill);

                // These flags are set only after the first measure, so the shrink loop and the
                // final drawing measure and draw with NoClip and word trimming.
                strFormat.FormatFlags = System.Drawing.StringFormatFlags.NoClip;
                strFormat.Trimming = System.Drawing.StringTrimming.Word;

                System.Drawing.SizeF AreaAvailable = new SizeF((img.Width * AreaGrowthEstimate), (img.Height * 1.5f));
                System.Console.WriteLine(string.Format("Target size: {0}, {1}", AreaAvailable.Width, AreaAvailable.Height));

                BoundingBox = g.MeasureString(OverlayText, EstimatedFont, AreaAvailable, strFormat, out charactersFitted, out linesFilled);

                // Shrinking happens only if the text is taller than sqrt(PercentFill) of the image
                // height or wider than the available width.
                if ((BoundingBox.Height > (img.Height * AreaGrowthEstimate)) || (BoundingBox.Width > AreaAvailable.Width))
                {
                    do
                    {
                        System.Console.WriteLine(string.Format("Reducing font size: area required = {0}, {1}", BoundingBox.Width, BoundingBox.Height));
                        // Divides the current size by the worst overshoot ratio. For example, at
                        // 32.8 pt with a width of 600 against 535.5, the ratio is about 1.12 and
                        // the new size is about 29.3, floored to 29 because it is above 16.
                        ScaleFactor = Math.Max(BoundingBox.Height / (img.Height * AreaGrowthEstimate), BoundingBox.Width / AreaAvailable.Width);
                        ScaleFactor = EstimatedFont.Size / ScaleFactor;
                        if (ScaleFactor > 16)
                        {
                            ScaleFactor = (float)Math.Floor(ScaleFactor);
                        }
                        // When the computed size does not go below the current one, subtracting 1
                        // still makes progress. The loop ends once the size reaches 1 or less, or
                        // once the text fits.
                        if (ScaleFactor >= EstimatedFont.Size)
                        {
                            ScaleFactor -= 1;
                        }
                        EstimatedFont = new System.Drawing.Font(OverlayFont.FontFamily, ScaleFactor, NewStyle);
                        BoundingBox = g.MeasureString(OverlayText, EstimatedFont, AreaAvailable, strFormat, out charactersFitted, out linesFilled);
                    }
                    while ((ScaleFactor > 1) && ((BoundingBox.Height > (img.Height * AreaGrowthEstimate)) || (BoundingBox.Width > AreaAvailable.Width)));
                }
                System.Console.WriteLine(string.Format("Final Font Size: {0}, area: {1}, {2}", EstimatedFont.Size, BoundingBox.Width, BoundingBox.Height));
                RectangleF DestRectangle;
                System.Drawing.SolidBrush bshadow;
                RectangleF DestShadowRectangle;

                // Each alignment sets only the top-left corner of the drawing box. Left-aligned
                // cases use a margin of 0.15 × font size and the other edges use 0.1 × font size,
                // while centred axes use half the free space. Any other value falls back to
                // centred.
                switch (Position)
                {
                    case System.Drawing.ContentAlignment.TopLeft:
                        DestRectangle = new RectangleF((EstimatedFont.Size * 0.15f), (EstimatedFont.Size * 0.1f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.TopCenter:
                        DestRectangle = new RectangleF(((dest.Width - BoundingBox.Width) / 2f), (EstimatedFont.Size * 0.1f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                        DestRectangle = new RectangleF((dest.Width - BoundingBox.Width - (EstimatedFont.Size * 0.1f)), (EstimatedFont.Size * 0.1f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.MiddleLeft:
                        DestRectangle = new RectangleF((EstimatedFont.Size * 0.15f), ((dest.Height - BoundingBox.Height) / 2f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.MiddleCenter:
                        DestRectangle = new RectangleF(((dest.Width - BoundingBox.Width) / 2f), ((dest.Height - BoundingBox.Height) / 2f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.MiddleRight:
                        DestRectangle = new RectangleF((dest.Width - BoundingBox.Width - (EstimatedFont.Size * 0.1f)), ((dest.Height - BoundingBox.Height) / 2f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.BottomLeft:
                        DestRectangle = new RectangleF((EstimatedFont.Size * 0.15f), (dest.Height - BoundingBox.Height - (EstimatedFont.Size * 0.1f)), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.BottomCenter:
                        DestRectangle = new RectangleF(((dest.Width - BoundingBox.Width) / 2f), (dest.Height - BoundingBox.Height - (EstimatedFont.Size * 0.1f)), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    case System.Drawing.ContentAlignment.BottomRight:
                        DestRectangle = new RectangleF((dest.Width - BoundingBox.Width - (EstimatedFont.Size * 0.1f)), (dest.Height - BoundingBox.Height - (EstimatedFont.Size * 0.1f)), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                    default:
                        DestRectangle = new RectangleF(((dest.Width - BoundingBox.Width) / 2f), ((dest.Height - BoundingBox.Height) / 2f), AreaAvailable.Width, (img.Height * AreaGrowthEstimate));
                        break;
                }
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                // The shadow is drawn first at half the text alpha and shifted up and left by 0.05
                // × font size, so the main text paints over it.
                if (AddShadow)
                {
                    //create shadow in the overlay colour with alpha=0.5x overlay alpha
                    bshadow = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb((int)Alpha / 2, OverlayColor));
                    //offset the shadow text by a fraction of font.size
                    DestShadowRectangle = new RectangleF(DestRectangle.X - (EstimatedFont.Size * 0.05f), DestRectangle.Y - (EstimatedFont.Size * 0.05f), DestRectangle.Width, DestRectangle.Height);
                    g.DrawString(OverlayText, EstimatedFont, bshadow, DestShadowRectangle, strFormat);
                }

                g.DrawString(OverlayText, EstimatedFont, b, DestRectangle, strFormat);
                g.Dispose();
                b.Dispose();
                EstimatedFont.Dispose();
                return dest;
            }
            else
            {
                // Without text or with PercentFill of 0 or less, a plain copy of the input is
                // returned, so callers always get a new Bitmap.
                return new Bitmap(img);
            }
        }

        #endregion // Internal Video Functions

        #region Utility Functions

        /// <summary>
        /// Opens a WCF channel over a named pipe to a fixed local endpoint, sends the message and
        /// returns the service's answer. Any failure, whether creating the channel or during the
        /// call, yields false.
        /// </summary>
        public bool SendPipeRequestELVEMEX(string message)
        {
            try
            {
                string Address = "net.pipe://localhost/ELVEMEX/" + "NetNamedPipeBindingHost";

                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                EndpointAddress endpoint = new EndpointAddress(Address);
                IEWFService proxy = ChannelFactory<IEWFService>.CreateChannel(binding, endpoint);

                // The proxy is disposed when the call ends, which closes the channel whether or
                // not Message succeeded.
                using (proxy as IDisposable)
                {
                    try
                    {
                        return proxy.Message(message);
                    }
                    catch { }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Sends a DataTable with FileID and a fixed -1 to a second local named-pipe service
        /// through ManualDataTable. It returns that result, or false on any exception.
        /// </summary>
        public bool SendPipeRequestELVEMEXData(int FileID, System.Data.DataTable data)
        {
            try
            {
                string Address = "net.pipe://localhost/FVRPLAY/" + "NetNamedPipeBindingHostPlay";

                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                // Both size limits are raised close to Int32.MaxValue so a large serialized
                // DataTable fits in one message.
                binding.MaxBufferSize = Int32.MaxValue - 1;
                binding.MaxReceivedMessageSize = Int32.MaxValue - 1;

                EndpointAddress endpoint = new EndpointAddress(Address);
                IEWFPlayService proxy = ChannelFactory<IEWFPlayService>.CreateChannel(binding, endpoint);

                using (proxy as IDisposable)
                {
                    try
                    {
                        return proxy.ManualDataTable(FileID,-1, data);
                    }
                    catch { }
                }
            }
            catch { }

            return false;
        }

        #endregion // Utility Functions
    }
}
