/*
 * Runs the main window of a video tool that steps through a file, applies brightness, contrast,
 * gamma, rotation, deinterlace and crop settings, and scans for motion, all through the
 * MotionDetector from opencvewf. Command-line arguments pick the video and optional ids, and
 * WindowLoaded starts a thread that initializes the detector, after which a timer asks for one
 * frame per tick. Frames come back through ThumbFrameUpdated on the UI dispatcher: an event
 * without the Filter flag is sent back to be filtered, and one with it becomes the displayed image
 * and clears the running flag that gates the timer. Filter setters push the full parameter set to
 * the detector and re-filter the current frame. Snaps, and motions found by a scan when that is
 * enabled, become rows of a shared DataTable that a background thread posts over a named pipe.
 */
#region Using Directives

using System;
using System.Data;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Threading;
using opencvewf;
using FenreVik.Model;
using System.ServiceModel;
using EWF.NetNamedPipeBinding.Interfaces;


#endregion // Using Directives

namespace FenreVik.ViewModel
{
    #region MainWindowViewModel

    /// <summary>
    /// View model bound to the main window; it owns the detector, the playback timer, the motion
    /// list and the outgoing frame table, and raises property changes through the base class.
    /// </summary>
    internal class MainWindowViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Drives playback. Its Tick handler and a starting interval of 40 ms are set in
        /// WindowLoaded, and the interval is replaced by 1000 / FPS once the detector is
        /// initialized, for example 25 fps gives 40 ms and 30 fps gives 33 ms. Play and Pause start
        /// and stop it.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set only by an exact "ELVEMEX" argument; it makes the ELVEMEX visibility properties
        /// Visible and is one of the two conditions for sending detected motions.
        /// </summary>
        private bool ELVEMEXStart = false;
        /// <summary>
        /// Created in EncodeVideo before the encode thread starts; most callers test it for null,
        /// so commands issued before the window has loaded do nothing.
        /// </summary>
        private MotionDetector MotionDetectorClass;

        /// <summary>
        /// Rows waiting to be posted over the pipe, with timestamp text, JPEG frame bytes, time in
        /// seconds and a serialized plugin description. The columns are created in WindowLoaded,
        /// and the table is emptied on the UI thread after a successful send.
        /// </summary>
        private System.Data.DataTable _FrameTableShort;
        /// <summary>
        /// Latest frame handed over by the detector. It is set to null while a timer-requested
        /// frame is in flight, so Play, Pause, Snap and position clicks return early until a frame
        /// is back.
        /// </summary>
        private System.Drawing.Bitmap Thumb;
        /// <summary>
        /// Gate between the timer and the detector: timer_Tick sets it before asking for the next
        /// frame, and only the filtered branch of ThumbFrameUpdated clears it, so at most one timer
        /// request is outstanding.
        /// </summary>
        private bool running = false;

        private int _Brightness = 0;
        private int _Contrast = 0;
        /// <summary>
        /// Gamma kept as integer hundredths; 100 means 1.0, and the Gamma property converts in both
        /// directions.
        /// </summary>
        private int _Gamma = 100;
        private int _Rotation = 0;
        /// <summary>
        /// Deinterlace flags travel to the detector as 0 or 1; the bool properties map to and from
        /// these.
        /// </summary>
        private int _DeInterlace = 0;
        private int _DeInterlaceReverse = 0;
        /// <summary>
        /// 1 while a crop is applied and 0 for full size; x, y, w and h below hold the applied crop
        /// in image pixels and go to the detector with it.
        /// </summary>
        private int _Crop = 0;
        private int x = 0;
        private int y = 0;
        private int w = 0;
        private int h = 0;
        /// <summary>
        /// Sent to the detector both with the filter parameters and at scan start.
        /// </summary>
        private int _Motionsize = 10;
        /// <summary>
        /// Used only when a scan starts; setting it sends nothing to the detector.
        /// </summary>
        private int _MotionTemporalSize = 1;

        /// <summary>
        /// Dispatcher of the thread that ran the constructor; every background thread and detector
        /// callback marshals UI work through it.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// Each Start below stores its thread here, overwriting any earlier one; the fields are not
        /// joined in the shown code.
        /// </summary>
        System.Threading.Thread EncodeThread;
        System.Threading.Thread ScanVideoThread;
        System.Threading.Thread SaveVideoThread;
        System.Threading.Thread SnapReturnThread;
        System.Threading.Thread GoToMotionThread;
        private System.Windows.WindowState _MainWindowState;
        public bool CloseHandlerHandeled = false;

        /// <summary>
        /// Size of the display canvas; CropRectangle divides the image width by its width to scale
        /// a rectangle drawn on the canvas into image pixels.
        /// </summary>
        private System.Windows.Rect _FullSizeRectangle;
        /// <summary>
        /// Holds image-pixel coordinates, already scaled and clipped by the setter; the scan reads
        /// it directly.
        /// </summary>
        private System.Windows.Rect _CropRectangle;

        /// <summary>
        /// Default name under the user's video folder, used only as the save dialog's starting file
        /// name.
        /// </summary>
        private string _RecordFileName = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + "\\Filtered_Video.avi";
        private int _ScanPosition;
        /// <summary>
        /// Percent progress written by SaveProgressState.
        /// </summary>
        private int _SavePosition;
        private string _VideoFile = "";

        /// <summary>
        /// Last filtered frame, with the TRIAL overlay in trial mode; its width and height define
        /// full size for cropping and the scale for CropRectangle.
        /// </summary>
        private System.Drawing.Bitmap _SnapImage;
        /// <summary>
        /// Copy of the frame taken at the last snap, shown as a preview.
        /// </summary>
        private System.Drawing.Bitmap _SnapPreviewImage;
        private bool _isSnapped = false;

        private bool _IsPlaying = false;
        private bool _IsMotionDetectionActivated = false;
        /// <summary>
        /// Glyph bound to the maximize button; ExecuteMaximizeCommand swaps it with the window
        /// state.
        /// </summary>
        private string _MainWindoMaximizeBox = "☐";

        /// <summary>
        /// Save dialog whose file name and filter are set in the constructor.
        /// </summary>
        System.Windows.Forms.SaveFileDialog SFD = new System.Windows.Forms.SaveFileDialog();
        /// <summary>
        /// Kept in ascending MotionTime order without duplicate times by DetectMotionState.
        /// </summary>
        private ObservableCollection<MotionItem> _MotionItems = new ObservableCollection<MotionItem>();
        private MotionItem _SelectedMotionItem = null;
        private string _Rectangle = "";

        /// <summary>
        /// Position of the displayed frame in percent of the video, 0 to 100.
        /// </summary>
        private int _VideoPosition = 0;
        /// <summary>
        /// Scan range in percent; the default 0 to 100 covers the whole video and is passed
        /// unchanged to MotionDetectorScan.
        /// </summary>
        private int _RangeBeginPosition = 0;
        private int _RangeEndPosition = 100;
        /// <summary>
        /// Milliseconds, turned into HH:mm:ss text by Duration and TimeStamp.
        /// </summary>
        private int _CurrentDuration;
        private int _CurrentPosition;

        /// <summary>
        /// -1 means the id was not given or did not parse; while the video id is -1 the snap thread
        /// sends nothing.
        /// </summary>
        private int _VideoItemID = -1;
        private int _PositionID = -1;
        /// <summary>
        /// _trial is cleared only when the registration check passes; while it stays true the TRIAL
        /// text is drawn on the displayed frame.
        /// </summary>
        private Register Reg = new Register();
        private bool _trial = true;

        /// <summary>
        /// True while a scan thread is running; Scan and Reset return early while it is set.
        /// </summary>
        private bool _ShowScanMotion = false;
        /// <summary>
        /// The button value is bound to the UI, while the second flag is copied from it at scan
        /// start, so toggling the button during a scan does not change the current scan.
        /// </summary>
        private bool _MotionSendtoELVEMEXButton = true;
        private bool _MotionSendtoELVEMEX = true;
        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindowViewModel(string[] args)
        {
            // Arguments are matched loosely. "ELVEMEX" marks a start from the report application. An
            // existing path becomes the video, and the last such path wins. The FILEID= and
            // POSITIONID= values must parse as integers, otherwise they stay -1.
            if (args.Length > 0)
                foreach (string arg in args)
                {
                    // Exact, case-sensitive match, so any other spelling is treated as an ordinary
                    // argument.
                    if (arg == "ELVEMEX")
                        ELVEMEXStart = true;

                    if (File.Exists(arg))
                        _VideoFile = arg;

                    // Length above seven requires at least one character after the prefix.
                    // "FILEID=42" yields the text "42" and the id 42.
                    if (arg.Length > 7 && arg.Substring(0, 7) == "FILEID=")
                    {
                        string siminder = arg.Substring(7, arg.Length - 7);
                        try
                        {
                            _VideoItemID = Convert.ToInt32(siminder);
                        }
                        catch { }
                    }

                    // The prefix "POSITIONID=" is eleven characters, so "POSITIONID=5" yields the
                    // text "5" and the id 5.
                    if (arg.Length > 11 && arg.Substring(0, 11) == "POSITIONID=")
                    {
                        string siminder = arg.Substring(11, arg.Length - 11);
                        try
                        {
                            _PositionID = Convert.ToInt32(siminder);
                        }
                        catch { }
                    }
                }
            // CurrentDispatcher belongs to the thread running this constructor, so the object must
            // be built on the UI thread for the later Invoke calls to reach the window.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // commands
            MinimizeCommand = new RelayCommand(param => this.ExecuteMinimizeCommand());
            // Each command wraps one Execute method and takes no parameter and no can-execute
            // check.
            MaximizeCommand = new RelayCommand(param => this.ExecuteMaximizeCommand());
            // RequestClose comes from the base class; handling it stops the timer and releases the
            // detector before the window goes away.
            RequestClose += ExecuteCloseCommand;

            FrameOneCommand = new RelayCommand(param => this.ExecuteFrameOneCommand());
            FrameTenCommand = new RelayCommand(param => this.ExecuteFrameTenCommand());
            FrameSnapCommand = new RelayCommand(param => this.ExecuteFrameSnapCommand());

            PauseCommand = new RelayCommand(param => this.ExecutePauseCommand());
            PlayCommand = new RelayCommand(param => this.ExecutePlayCommand());
            ScanCommand = new RelayCommand(param => this.ExecuteScanCommand());
            ResetCommand = new RelayCommand(param => this.ExecuteResetCommand());
            StopCommand = new RelayCommand(param => this.ExecuteStopScanCommand());

            CropCommand = new RelayCommand(param => this.ExecuteCropCommand());
            FullSizeCommand = new RelayCommand(param => this.ExecuteFullSizeCommand());
            ToggleMotionDetectionCommand = new RelayCommand(param => this.ExecuteToggleMotionDetectionCommand());

            // Seeds the save dialog with the default file name and the filter text from the
            // resources.
            SFD.FileName = _RecordFileName;
            SFD.Filter = Properties.Resources.SFDFilter;

            // Trial check
            if (Reg.AlwaysRegistered())
            {
                // Registered installs leave trial mode and skip the trial check.
                _trial = false;
                return;
            }
            // A passing trial check returns with _trial still true, which adds the TRIAL overlay;
            // a failing one shuts the application down, after which the constructor still returns.
            if (Reg.CheckTrial())
                return;
            System.Windows.Application.Current.Shutdown();
            return;
        }

        #endregion // Constructor

        #region Presentation Properties

        /// <summary>
        /// Plain storage without notification; the commands that change it raise MainWindowState
        /// themselves.
        /// </summary>
        public System.Windows.WindowState MainWindowState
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
        /// Fixed window title text.
        /// </summary>
        public string ELVEMEXTitle
        {
            get { return "MotionDetection Plugin - Forensic Video Report"; }
        }

        /// <summary>
        /// ShowScanMotion and ShowScanMotionReverse are opposites; Hidden keeps the hidden
        /// element's layout space.
        /// </summary>
        public System.Windows.Visibility ShowScanMotion
        {
            get
            {
                if (_ShowScanMotion)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        public System.Windows.Visibility ShowScanMotionReverse
        {
            get
            {
                if (_ShowScanMotion)
                    return Visibility.Hidden;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Encodes _SnapImage as JPEG on every read. OnLoad caching makes EndInit decode the stream
        /// at once, so the stream can be disposed when the using block ends; with no frame yet an
        /// empty BitmapImage comes back.
        /// </summary>
        public BitmapImage SnapImage
        {
            get
            {
                BitmapImage src = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    if (_SnapImage == null)
                        return src;
                    _SnapImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    ms.Position = 0;
                    src.BeginInit();
                    src.StreamSource = ms;
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.EndInit();
                }
                return src;
            }
        }

        /// <summary>
        /// Same encoding path as SnapImage, applied to the frame copied at the last snap.
        /// </summary>
        public BitmapImage SnapPreviewImage
        {
            get
            {
                BitmapImage src = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    if (_SnapPreviewImage == null)
                        return src;
                    _SnapPreviewImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    ms.Position = 0;
                    src.BeginInit();
                    src.StreamSource = ms;
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.EndInit();
                }
                return src;
            }
        }

        /// <summary>
        /// IsPlaying and IsPaused are opposites built from one flag, so exactly one is Visible.
        /// </summary>
        public System.Windows.Visibility IsPlaying
        {
            get
            {
                if (_IsPlaying)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public System.Windows.Visibility IsPaused
        {
            get
            {
                if (!_IsPlaying)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        // trial
        public System.Windows.Visibility IsTrial
        {
            get
            {
                // Visible when _trial is false, that is when the registration check passed.
                if (!_trial)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only when the program was started with the "ELVEMEX" argument.
        /// </summary>
        public System.Windows.Visibility ELVEMEXStarted
        {
            get
            {
                if (ELVEMEXStart)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Percent of the video; ThumbFrameUpdated writes the field directly and raises the change
        /// itself.
        /// </summary>
        public int VideoPosition
        {
            get {
                return _VideoPosition;
            }
            set {
                _VideoPosition = value;
                base.OnPropertyChanged("VideoPosition");
            }
        }

        public int RangeBeginPosition
        {
            get
            {
                return _RangeBeginPosition;
            }
            set
            {
                _RangeBeginPosition = value;
                base.OnPropertyChanged("RangeBeginPosition");
            }
        }

        public int RangeEndPosition
        {
            get
            {
                return _RangeEndPosition;
            }
            set
            {
                _RangeEndPosition = value;
                base.OnPropertyChanged("RangeEndPosition");
            }
        }

        public int ScanPosition
        {
            get
            {
                return _ScanPosition;
            }
            set
            {
                _ScanPosition = value;
                base.OnPropertyChanged("ScanPosition");
            }
        }

        public int SavePosition
        {
            get
            {
                return _SavePosition;
            }
            set
            {
                _SavePosition = value;
                base.OnPropertyChanged("SavePosition");
            }
        }

        /// <summary>
        /// Text property that only stores and notifies.
        /// </summary>
        public string Rectangle
        {
            get
            {
                return _Rectangle;
            }
            set
            {
                _Rectangle = value;
                base.OnPropertyChanged("Rectangle");
            }
        }

        /// <summary>
        /// Adds the milliseconds to DateTime tick zero and prints hours of day, so 3723000 ms shows
        /// 01:02:03 and anything of 24 hours or more wraps around.
        /// </summary>
        public string Duration
        {
            get
            {
                var date = new System.DateTime(0);
                date = date.AddMilliseconds(_CurrentDuration);
                return string.Format("{0:HH:mm:ss}", date);
            }
        }

        /// <summary>
        /// Same formatting for the current frame position; the text is also written into snap rows.
        /// </summary>
        public string TimeStamp
        {
            get
            {
                var date = new System.DateTime(0);
                date = date.AddMilliseconds(_CurrentPosition);
                return string.Format("{0:HH:mm:ss}", date);
            }
        }

        /// <summary>
        /// Every filter setter sends all thirteen values at once, so the detector always receives
        /// the complete current set. With a frame on screen it is re-filtered at once; errors are
        /// shown in a message box instead of reaching the binding.
        /// </summary>
        public int Brightness
        {
            get { 
                return _Brightness; 
            }
            set
            {
                try
                {
                    _Brightness = value;
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Brightness:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public int Contrast
        {
            get
            {
                return _Contrast;
            }
            set
            {
                try
                {
                    _Contrast = value;
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Contrast:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Converts to hundredths with truncation: 1.25 stores 125, and 0.999 stores 99.
        /// </summary>
        public double Gamma
        {
            get
            {
                return _Gamma / 100.0;
            }
            set
            {
                try
                {
                    _Gamma = (int)(value * 100);
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Gamma:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        
        /// <summary>
        /// ExecuteFullSizeCommand runs first, so any crop drawn on the unrotated frame is dropped
        /// and the rotated parameters go out with the full image size.
        /// </summary>
        public int Rotation
        {
            get
            {
                return _Rotation;
            }
            set
            {
                try
                {
                    _Rotation = value;
                    if (MotionDetectorClass != null)
                    {
                        ExecuteFullSizeCommand();
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Rotation:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Maps the stored 0 or 1 to a bool; the setter maps back, so only 0 and 1 ever reach the
        /// detector.
        /// </summary>
        public bool DeInterlace
        {
            get
            {
                if (_DeInterlace == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                try
                {
                    if (value == true)
                        _DeInterlace = 1;
                    else
                        _DeInterlace = 0;
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("DeInterlace:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        
        /// <summary>
        /// Same 0 or 1 mapping as DeInterlace, for the reversed field order flag.
        /// </summary>
        public bool DeInterlaceReverse
        {
            get
            {
                if (_DeInterlaceReverse == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                try
                {
                    if (value == true)
                        _DeInterlaceReverse = 1;
                    else
                        _DeInterlaceReverse = 0;
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("DeInterlaceReverse:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Canvas rectangle in display units; it changes nothing on the detector and is only read
        /// when a crop rectangle is scaled.
        /// </summary>
        public Rect FullSizeRectangle
        {
            get { return _FullSizeRectangle; }
            set
            {
                _FullSizeRectangle = value;
                base.OnPropertyChanged("FullSizeRectangle");
            }
        }

        /// <summary>
        /// Visible only while _Crop is 1.
        /// </summary>
        public System.Windows.Visibility IsCropped
        {
            get
            {
                if (_Crop == 1)
                    return System.Windows.Visibility.Visible;
                return System.Windows.Visibility.Collapsed;
            }            
        }

        /// <summary>
        /// Returns false in every case, so its change notifications leave the value unchanged.
        /// </summary>
        public bool IsCroppedOff
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Scales a canvas rectangle into image pixels with one factor from the width ratio and
        /// clips it at the right and bottom edges. With a 1280 wide image on a 640 wide canvas the
        /// factor is 2, so (100, 50, 300, 200) becomes (200, 100, 600, 400); with X 500 and width
        /// 200, 1000 + 400 exceeds 1280, so the width becomes 280. An infinite width leaves the
        /// previous rectangle in place.
        /// </summary>
        public Rect CropRectangle
        {
            get { return _CropRectangle; }
            set
            {
                try
                {
                    if (!Double.IsInfinity(value.Width))
                    {
                        // The image size comes from the last filtered frame, and the canvas size
                        // is truncated to whole units before dividing.
                        Size sizeImage = new Size(_SnapImage.Width, _SnapImage.Height);
                        Size sizeCanvas = new Size((int)FullSizeRectangle.Width, (int)FullSizeRectangle.Height);
                        double multiplyer = 0.0;
                        multiplyer = sizeImage.Width / sizeCanvas.Width;
                        double w = value.Width * multiplyer;
                        if (((value.X * multiplyer) + w) > sizeImage.Width)
                            w = sizeImage.Width - (value.X * multiplyer);
                        double h = value.Height * multiplyer;
                        if (((value.Y * multiplyer) + h) > sizeImage.Height)
                            h = sizeImage.Height - (value.Y * multiplyer);

                        _CropRectangle = new Rect(value.X * multiplyer, value.Y * multiplyer, w, h);
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("CropRectangle:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Set to true after each snap; nothing in the shown code sets it back.
        /// </summary>
        public bool isSnapped
        {
            get { return _isSnapped; }
            set
            {
                _isSnapped = value;
                this.OnPropertyChanged("isSnapped");
            }
        }

        /// <summary>
        /// Bound toggle that only stores the value; it takes effect at the next scan start.
        /// </summary>
        public bool MotionSendtoELVEMEXButton
        {
            get { return _MotionSendtoELVEMEXButton; }
            set
            {
                _MotionSendtoELVEMEXButton = value;
            }
        }

        /// <summary>
        /// Visible on the same condition as ELVEMEXStarted.
        /// </summary>
        public Visibility MotionSendtoELVEMEXButtonVis
        {
            get
            {
                if (ELVEMEXStart)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Red while motion detection is on, otherwise a brush parsed from the hex colour string.
        /// </summary>
        public Brush IsMotionDetectionActivated
        {
            get
            {
                if (_IsMotionDetectionActivated)
                {
                    var converter = new BrushConverter();
                    return Brushes.Red;
                }
                else
                {
                    var converter = new BrushConverter();
                    return (Brush)converter.ConvertFrom("#99B6BCCF");
                }
            }
        }

        /// <summary>
        /// Same flow as the other filter setters; the value also travels to the next scan.
        /// </summary>
        public int Motionsize
        {
            get
            {
                return _Motionsize;
            }
            set
            {
                try
                {
                    _Motionsize = value;
                    if (MotionDetectorClass != null)
                    {
                        MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                        if (Thumb != null)
                            MotionDetectorClass.FilterThumb();
                    }

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Brightness:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Stored only; the value is read when a scan starts.
        /// </summary>
        public int MotionTemporalSize
        {
            get
            {
                return _MotionTemporalSize;
            }
            set
            {
                try
                {
                    _MotionTemporalSize = value;
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("Brightness:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// The collection instance never changes, so the view can bind once and follow its change
        /// events.
        /// </summary>
        public ObservableCollection<MotionItem> MotionItems
        {
            get { return _MotionItems; }
        }

        /// <summary>
        /// Write-only. Selecting an item stops the timer and turns motion detection off in the flag
        /// and the button brush, without sending parameters, then jumps to the motion's time on a
        /// background thread. A null selection, such as after the list is cleared, only stores the
        /// value.
        /// </summary>
        public MotionItem SelectedMotionItem
        {
            set
            {
                _SelectedMotionItem = value;
                try
                {
                    if (MotionDetectorClass != null && value != null)
                    {
                        timer.Enabled = false;
                        _IsMotionDetectionActivated = false;
                        this.OnPropertyChanged("IsMotionDetectionActivated");
                        GoToMotion(value.MotionTime);
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(String.Format("SelectedMotionItem:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        #endregion // Presentation Properties

        #region Window Events

        /// <summary>
        /// With no video file, CloseCommand is executed and the rest of the method still runs.
        /// </summary>
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (_VideoFile == "")
            {
                CloseCommand.Execute(null);
            }
            // Starts the detector thread; frames it produces wait on the dispatcher, which is busy
            // running this method, so the table below exists before any frame or motion handler
            // uses it.
            EncodeVideo();

            // Column layout of every row sent over the pipe; timeposition is in seconds.
            _FrameTableShort = new DataTable("framerecord");
            _FrameTableShort.Columns.Add(new DataColumn("timestamp", System.Type.GetType("System.String")));
            _FrameTableShort.Columns.Add(new DataColumn("frame", System.Type.GetType("System.Byte[]")));
            _FrameTableShort.Columns.Add(new DataColumn("timeposition", System.Type.GetType("System.Double")));
            _FrameTableShort.Columns.Add(new DataColumn("plugindescription", System.Type.GetType("System.String")));

            // The timer is configured here but not started; PlayCommand starts it.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = 40;
        }

        /// <summary>
        /// Stops the timer and releases the detector, then blocks the UI thread for 250 ms before
        /// closing goes on.
        /// </summary>
        public void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        /// <summary>
        /// Double-clicking the window icon closes through the base class close command.
        /// </summary>
        public void IconDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.CloseCommand.Execute(null);
        }

        public void WindowMaximizeDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ExecuteMaximizeCommand();
        }

        /// <summary>
        /// Ignored until a frame is on screen. Ctrl+click asks for the frame at 0 percent; a plain
        /// click turns the click position into a percentage, and the new frame arrives through
        /// ThumbFrameUpdated.
        /// </summary>
        public void VideoPositionClicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Thumb == null)
                    return;
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (MotionDetectorClass != null)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        MotionDetectorClass.GetThumb(0);
                    }
                }
                else
                {
                    // The sender is assumed to be the progress bar the handler is attached to.
                    Point pos = e.GetPosition(sender as System.Windows.Controls.ProgressBar);
                    // Integer arithmetic: a click at x = 150 on a 600 wide bar gives 15000 / 600 =
                    // 25 percent. A zero width makes the division throw, which ends in the catch
                    // below.
                    int progress = ((int)pos.X * 100) / (int)((sender as System.Windows.Controls.ProgressBar).ActualWidth);
                    if (MotionDetectorClass != null)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        MotionDetectorClass.GetThumb(progress);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("VideoPositionClicked:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // Window Events

        #region Commands

        /// <summary>
        /// Commands bound by the view; each is assigned once in the constructor.
        /// </summary>
        public System.Windows.Input.ICommand MinimizeCommand { get; private set; }
        public System.Windows.Input.ICommand MaximizeCommand { get; private set; }

        public System.Windows.Input.ICommand FrameOneCommand { get; private set; }
        public System.Windows.Input.ICommand FrameTenCommand { get; private set; }
        public System.Windows.Input.ICommand FrameSnapCommand { get; private set; }

        public System.Windows.Input.ICommand PauseCommand { get; private set; }
        public System.Windows.Input.ICommand PlayCommand { get; private set; }
        public System.Windows.Input.ICommand ScanCommand { get; private set; }
        public System.Windows.Input.ICommand ResetCommand { get; private set; }        
        public System.Windows.Input.ICommand StopCommand { get; private set; }

        public System.Windows.Input.ICommand CropCommand { get; private set; }
        public System.Windows.Input.ICommand FullSizeCommand { get; private set; }
        public System.Windows.Input.ICommand ToggleMotionDetectionCommand { get; private set; }

        /// <summary>
        /// MainWindowState has no notification of its own, so it is raised here after the change.
        /// </summary>
        public void ExecuteMinimizeCommand()
        {
            MainWindowState = WindowState.Minimized;
            OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// Switches between Normal and Maximized with the matching glyph; from Minimized nothing
        /// changes, but both notifications are still raised.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            if (MainWindowState == WindowState.Normal)
            {
                MainWindowState = WindowState.Maximized;
                MainWindoMaximizeBox = "❐";
            }
            else
                if (MainWindowState == WindowState.Maximized)
                {
                    MainWindowState = WindowState.Normal;
                    MainWindoMaximizeBox = "☐";
                }
            OnPropertyChanged("MainWindowState");
            OnPropertyChanged("MainWindoMaximizeBox");
        }

        #region EncodeVideoThread

        /// <summary>
        /// The detector is created and ThumbFrameUpdated is hooked before the thread starts, so the
        /// first frame the thread asks for reaches the handler.
        /// </summary>
        private void EncodeVideo()
        {
            // The lambda reads the filter fields when the thread runs, not when it is created.
            EncodeThread = new System.Threading.Thread(() => EncodeThreadFunction(_VideoFile, _Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace));
            EncodeThread.Name = "EncodeThread";
            MotionDetectorClass = new MotionDetector();
            MotionDetectorClass.ThumbFrameUpdated += ThumbFrameUpdated;

            EncodeThread.Start();
        }

        /// <summary>
        /// Order matters: parameters first, then opening the file, then the first frame at 0
        /// percent, and only then the timer interval from the frame rate.
        /// </summary>
        private void EncodeThreadFunction(string VideoFileName, int Brightness, int Contrast, int Gamma, int Rotation, int DeInterlace)
        {
            try
            {
                MotionDetectorClass.MotionDetectorSetParameter(Brightness, Contrast, Gamma, Rotation, DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);

                MotionDetectorClass.MotionDetectorInit(VideoFileName, 0);
                MotionDetectorClass.GetThumb(0);
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                   new Action(
                                         delegate()
                                         {
                                             // The WinForms timer belongs to the UI thread, so its
                                             // interval is set through the dispatcher; integer
                                             // division gives 1000 / 30 = 33 ms.
                                             timer.Interval = 1000 / MotionDetectorClass.GetFPS();
                                         }
                                   ));
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("EncodeThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // EncodeVideoThread

        #region Stop

        /// <summary>
        /// Disabling the timer first stops further frame requests before the detector is released.
        /// </summary>
        private void ExecuteStopCommand()
        {
            try
            {
                timer.Enabled = false;
                if (MotionDetectorClass != null)
                    MotionDetectorClass.Release();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Close handler hooked to RequestClose; it does the same stop and 250 ms wait as
        /// WindowClosing.
        /// </summary>
        private void ExecuteCloseCommand(object sender, EventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        #endregion // Stop

        #region Play/Pause

        /// <summary>
        /// Ignored until a frame is on screen; stopping the timer ends frame requests, and both
        /// visibility properties are raised so the play and pause buttons swap.
        /// </summary>
        private void ExecutePauseCommand()
        {
            if (Thumb == null)
                return;
            timer.Stop();
            _IsPlaying = false;
            OnPropertyChanged("IsPlaying");
            OnPropertyChanged("IsPaused");
        }

        /// <summary>
        /// Ignored until a frame is on screen; each timer tick then requests one more frame while
        /// none is in flight.
        /// </summary>
        private void ExecutePlayCommand()
        {
            if (Thumb == null)
                return;
            timer.Start();
            _IsPlaying = true;
            OnPropertyChanged("IsPlaying");
            OnPropertyChanged("IsPaused");
        }

        #endregion // Play/Pause

        #region Click One/Ten Frame

        /// <summary>
        /// Steps one frame ahead, whether playing or paused; the old bitmap is disposed first and
        /// its replacement arrives through ThumbFrameUpdated.
        /// </summary>
        private void ExecuteFrameOneCommand()
        {
            try
            {
                if (MotionDetectorClass != null)
                {
                    if (Thumb != null)
                        Thumb.Dispose();
                    MotionDetectorClass.NextThumb();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteFrameOneCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Calls NextThumb ten times in a row from the UI thread, disposing the current bitmap
        /// before each call.
        /// </summary>
        private void ExecuteFrameTenCommand()
        {
            try
            {
                if (MotionDetectorClass != null)
                {
                    for (int cnt = 0; cnt < 10; cnt++)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        MotionDetectorClass.NextThumb();
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteFrameTenCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // Click One/Ten Frame

        #region Snap

        /// <summary>
        /// Builds one row for the current frame: the filter values in a serialized plugin
        /// description, the timestamp text, the position in seconds and Thumb as JPEG. The whole
        /// table then goes out on a new thread, and a copy of the frame becomes the preview.
        /// </summary>
        private void ExecuteFrameSnapCommand()
        {
            try
            {
                if (Thumb != null)
                {
                    PluginDescriptionModule.PluginDetails PD = new PluginDescriptionModule.PluginDetails();
                    PD._PluginTypeEnumerator = PluginDescriptionModule.PluginEnumerate.MotionDetectionPlugin;
                    PluginDescriptionModule.MotionDetectionPlugin MD = new PluginDescriptionModule.MotionDetectionPlugin();
                    MD.Brightness = _Brightness;
                    MD.Contrast = _Contrast;
                    // Gamma goes out in its integer hundredths form, not the double the UI shows.
                    MD.Gamma = _Gamma;
                    MD.Rotation = _Rotation;
                    MD.DeInterlace = _DeInterlace;
                    MD.DeInterlaceReverse = _DeInterlaceReverse;
                    PD._MotionDetectionPlugin = MD;
                    string PluginDescription = PluginDescriptionModule.PluginDetails.Serialize(PD);

                    DataRow row = _FrameTableShort.NewRow();
                    row["timestamp"] = TimeStamp;
                    // Integer division drops the fraction: 65432 ms is stored as 65 seconds.
                    row["timeposition"] = _CurrentPosition / 1000;
                    row["plugindescription"] = PluginDescription;

                    MemoryStream ms = new MemoryStream();
                    // Thumb holds the filtered frame without the TRIAL text, which is drawn only
                    // on _SnapImage.
                    Thumb.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    row["frame"] = ms.GetBuffer();
                    _FrameTableShort.Rows.Add(row);

                    // The thread gets the shared table itself, so rows added before it runs are
                    // sent along.
                    SnapReturnThread = new Thread(() => SnapReturnThreadFunction(_FrameTableShort));
                    SnapReturnThread.Name = "SnapReturnThread";
                    SnapReturnThread.Start();

                    // A clone, so the preview survives when Thumb is disposed on the next frame.
                    _SnapPreviewImage = (System.Drawing.Bitmap)Thumb.Clone();
                    OnPropertyChanged("SnapPreviewImage");
                    isSnapped = true;
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteFrameSnapCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Posts the whole table to the FVRPLAY pipe endpoint, but only when it has rows and a
        /// video id was given. After a successful call the table is emptied on the UI thread; after
        /// a failed call the rows stay and go out with the next send.
        /// </summary>
        private void SnapReturnThreadFunction(System.Data.DataTable _FrameTableReturn)
        {
            try
            {
                // With no FILEID argument the rows stay in the table and nothing is sent.
                if (_FrameTableReturn.Rows.Count > 0 && _VideoItemID != -1)
                {
                    try
                    {
                        // Local named pipe endpoint with no transport security.
                        string address = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";
                        NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                        // Raised size limits let a table holding several JPEG frames pass in one
                        // message.
                        binding.MaxBufferSize = 2147483646;
                        binding.MaxReceivedMessageSize = 2147483646;
                        EndpointAddress ep = new EndpointAddress(address);
                        // A new channel per send; the using block closes it after the call.
                        IEWFPlayService wcfPlayCaller = ChannelFactory<IEWFPlayService>.CreateChannel(binding, ep);
                        using (wcfPlayCaller as IDisposable)
                        {
                            try
                            {
                                // The position id goes along as parsed from the arguments, -1 when
                                // none was given.
                                wcfPlayCaller.ManualDataTable(_VideoItemID, _PositionID, _FrameTableReturn);
                                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                               new Action(
                                                     delegate()
                                                     {
                                                         // Clearing runs on the UI thread, where snaps and
                                                         // detected motions add rows.
                                                         _FrameTableShort.Clear();
                                                     }
                                               ));
                            }
                            catch
                            {
                                // A failed call ends the thread without a message and keeps the
                                // rows.
                                return;
                            }
                        }
                        
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("SnapReturnThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // Snap

        /// <summary>
        /// Ignored while a scan is already running.
        /// </summary>
        private void ExecuteScanCommand()
        {
            if (_ShowScanMotion)
                return;
            ScanVideo();
        }

        /// <summary>
        /// Asks the running scan to stop; the scan thread then unhooks its handlers and resets the
        /// progress and scan flags.
        /// </summary>
        private void ExecuteStopScanCommand()
        {
            try
            {
                if (MotionDetectorClass != null)
                {
                    MotionDetectorClass.MotionDetectorStopScan();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Empties the motion list, but not while a scan is adding to it.
        /// </summary>
        private void ExecuteResetCommand()
        {
            if (_ShowScanMotion)
                return;
            _MotionItems.Clear();
        }


        #region ScanVideo

        /// <summary>
        /// The send flag is copied and the running flag set before the thread starts, so a second
        /// Scan click is already ignored.
        /// </summary>
        private void ScanVideo()
        {
            try
            {
                ScanVideoThread = new Thread(() => ScanVideoThreadFunction());
                ScanVideoThread.Name = "ScanVideoThread";
                _MotionSendtoELVEMEX = _MotionSendtoELVEMEXButton;
                _ShowScanMotion = true;
                OnPropertyChanged("ShowScanMotionReverse");
                OnPropertyChanged("ShowScanMotion");
                ScanVideoThread.Start();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ScanVideo:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Hooks progress and motion handlers only for the length of the blocking scan call and
        /// unhooks them afterwards, so later scans do not receive duplicate events. The progress
        /// bar and scan flag are then reset on the UI thread.
        /// </summary>
        private void ScanVideoThreadFunction()
        {
            try
            {
                MotionDetectorClass.ScanUpdated += ScanProgressState;
                MotionDetectorClass.MotionDetectionUpdated += DetectMotionState;
                // The region comes from _CropRectangle, not from the applied crop in x, y, w and
                // h; if no rectangle was drawn it is all zeros. Range begin and end are
                // percentages.
                MotionDetectorClass.MotionDetectorScan(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, (int)_CropRectangle.X, (int)_CropRectangle.Y, (int)_CropRectangle.Width, (int)_CropRectangle.Height, _RangeBeginPosition, _RangeEndPosition, _Motionsize, _MotionTemporalSize);
                MotionDetectorClass.MotionDetectionUpdated -= DetectMotionState;
                MotionDetectorClass.ScanUpdated -= ScanProgressState;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                   new Action(
                                         delegate()
                                         {
                                             _ScanPosition = 0;
                                             OnPropertyChanged("ScanPosition");
                                             _ShowScanMotion = false;
                                             OnPropertyChanged("ShowScanMotionReverse");
                                             OnPropertyChanged("ShowScanMotion");
                                         }
                                   ));
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ScanVideoThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // ScanVideo

        #region Goto Motion Thumb

        /// <summary>
        /// Seeking runs off the UI thread; the frame it produces arrives through ThumbFrameUpdated.
        /// </summary>
        private void GoToMotion(int MotionTime)
        {
            GoToMotionThread = new Thread(() => GoToMotionThreadFunction(MotionTime));
            GoToMotionThread.Name = "GoToMotionThread";
            GoToMotionThread.Start();
        }

        private void GoToMotionThreadFunction(int MotionTime)
        {
            try
            {
                // MotionTime is the position the scan reported for this motion, passed unchanged.
                MotionDetectorClass.GetThumbDiscrete(MotionTime);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("GoToMotionThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion // Goto Motion Thumb

        /// <summary>
        /// Applies the drawn rectangle only when both width and height are positive; the doubles
        /// are truncated, so a width of 200.7 becomes 200.
        /// </summary>
        private void ExecuteCropCommand()
        {
            try
            {
                if (CropRectangle.Width > 0)
                    if (CropRectangle.Height > 0)
                    {
                        _Crop = 1;
                        // Both crop visibility properties are raised so the view picks up the new
                        // _Crop value.
                        this.OnPropertyChanged("IsCroppedOff");
                        this.OnPropertyChanged("IsCropped");
                        x = (int)CropRectangle.X;
                        y = (int)CropRectangle.Y;
                        w = (int)CropRectangle.Width;
                        h = (int)CropRectangle.Height;
                        if (MotionDetectorClass != null)
                        {
                            MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                            if (Thumb != null)
                                MotionDetectorClass.FilterThumb();
                        }
                    }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteCropCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Resets the crop to the whole last filtered frame and sends it to the detector. It reads
        /// _SnapImage, so it needs a filtered frame; without one the catch shows the error.
        /// </summary>
        private void ExecuteFullSizeCommand()
        {
            try
            {
                this.OnPropertyChanged("IsCroppedOff");
                _Crop = 0;
                x = 0;
                y = 0;
                w = _SnapImage.Width;
                h = _SnapImage.Height;
                if (MotionDetectorClass != null)
                {
                    MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                    if (Thumb != null)
                        MotionDetectorClass.FilterThumb();
                }
                this.OnPropertyChanged("IsCropped");
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(String.Format("ExecuteFullSizeCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Flips motion detection. Both branches reset the crop to full size before sending
        /// parameters, so toggling always drops an applied crop.
        /// </summary>
        private void ExecuteToggleMotionDetectionCommand()
        {
            if (_IsMotionDetectionActivated)
            {
                _IsMotionDetectionActivated = false;
                this.OnPropertyChanged("IsMotionDetectionActivated");
                if (MotionDetectorClass != null)
                {
                    ExecuteFullSizeCommand();
                    MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                    if (Thumb != null)
                        MotionDetectorClass.FilterThumb();
                }
            }
            else
            {
                _IsMotionDetectionActivated = true;
                this.OnPropertyChanged("IsMotionDetectionActivated");
                if (MotionDetectorClass != null)
                {
                    ExecuteFullSizeCommand();
                    MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                    if (Thumb != null)
                        MotionDetectorClass.FilterThumb();
                }
            }
        }

        #endregion // Commands

        #region Helpers

        /// <summary>
        /// Skips the tick while a frame is in flight. Otherwise it marks one in flight, disposes
        /// and clears the current bitmap, forces a collection and asks for the next frame.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (MotionDetectorClass != null && !running)
                {
                    running = true;
                    if (Thumb != null)
                        Thumb.Dispose();
                    Thumb = null;
                    System.GC.Collect();
                    MotionDetectorClass.NextThumb();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("timer_Tick:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Detector callback. The sender carries the frame and its metadata. Invoke is synchronous,
        /// so the detector thread waits until the UI thread has handled the frame.
        /// </summary>
        public void ThumbFrameUpdated(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render,
                                 new Action(
                                         delegate()
                                         {
                                             // Unfiltered frames are stored, the current
                                             // parameters are sent again and filtering is
                                             // requested; running stays set until the filtered
                                             // frame arrives.
                                             if (!opencveventclass.Filter){
                                                 Thumb = opencveventclass.ThumbFrame;
                                                 MotionDetectorClass.MotionDetectorSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _IsMotionDetectionActivated, _Motionsize, _Crop, x, y, w, h);
                                                 if (Thumb != null)
                                                     MotionDetectorClass.FilterThumb();
                                             }
                                             else
                                             {
                                                 // Filtered frames become both Thumb and the
                                                 // displayed image.
                                                 Thumb = opencveventclass.ThumbFrame;
                                                 _SnapImage = Thumb;

                                                 if (_trial)
                                                 {
                                                     // Under an English culture the font size is parsed
                                                     // from "2"; otherwise from "1,7", which is read with
                                                     // the current culture's number format.
                                                     float ff = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("2") : float.Parse("1,7");
                                                     System.Drawing.Font x_font = new System.Drawing.Font("Impact", ff);
                                                     System.Drawing.Color x_color = System.Drawing.Color.White;
                                                     // TextOverlay returns a new bitmap, so the TRIAL
                                                     // text lands only on the displayed image and Thumb
                                                     // stays clean.
                                                     _SnapImage = TextOverlay(_SnapImage, "TRIAL", x_font, x_color, true, true, System.Drawing.ContentAlignment.MiddleCenter, 0.7f);
                                                 }

                                                 // Percent position: progress 250 of 1000 gives 25.
                                                 // Duration and position are milliseconds.
                                                 _VideoPosition = (opencveventclass.Progress * 100) / opencveventclass.ProgressMax;
                                                 _CurrentDuration = opencveventclass.duration;
                                                 _CurrentPosition = opencveventclass.currentposition;
                                                 OnPropertyChanged("VideoPosition");
                                                 OnPropertyChanged("Duration");
                                                 OnPropertyChanged("TimeStamp");
                                                 OnPropertyChanged("SnapImage");
                                                 // Pumps pending WinForms messages while still inside
                                                 // the dispatcher callback.
                                                 System.Windows.Forms.Application.DoEvents();
                                                 System.GC.Collect();
                                                 // Clearing the gate lets the next tick request a
                                                 // frame.
                                                 running = false;
                                             }
                                         }
                                 ));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ThumbFrameUpdated:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Scan progress callback; a reading above the maximum leaves the old percent in place, and
        /// the change is raised either way. Progress 30 of 120 gives 25 percent.
        /// </summary>
        public void ScanProgressState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                 new Action(
                                         delegate()
                                         {
                                             if (opencveventclass.ScanProgress <= opencveventclass.ScanProgressMax)
                                                 _ScanPosition = (opencveventclass.ScanProgress * 100) / opencveventclass.ScanProgressMax;
                                             OnPropertyChanged("ScanPosition");
                                             System.Windows.Forms.Application.DoEvents();
                                         }
                                 ));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Save progress callback, computed the same way as scan progress but into SavePosition.
        /// </summary>
        public void SaveProgressState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                 new Action(
                                         delegate()
                                         {
                                             if (opencveventclass.SaveProgress <= opencveventclass.SaveProgressMax)
                                                 _SavePosition = (opencveventclass.SaveProgress * 100) / opencveventclass.SaveProgressMax;
                                             OnPropertyChanged("SavePosition");
                                             System.Windows.Forms.Application.DoEvents();
                                         }
                                 ));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Puts each detected motion into the list in ascending time order on the UI thread. Only a
        /// motion appended at the end is also sent to the report application.
        /// </summary>
        public void DetectMotionState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;
                _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                 new Action(
                                         delegate()
                                         {
                                             // The item keeps the motion's frame, so the list can
                                             // show it and selection can jump to its time.
                                             MotionItem item = new MotionItem(opencveventclass.currentmotionposition, opencveventclass.ThumbFrame);
                                             int i;
                                             // Walks the sorted list. With times [1000, 3000], a
                                             // new 2000 is inserted at index 1 and the loop stops
                                             // there; a new 3000 matches and is dropped; a new
                                             // 4000 runs past the end.
                                             for (i = 0; i < _MotionItems.Count; i++)
                                             {
                                                 if (_MotionItems[i].MotionTime == item.MotionTime)
                                                 {
                                                     break;
                                                 }
                                                 if (_MotionItems[i].MotionTime > item.MotionTime)
                                                 {
                                                     _MotionItems.Insert(i, item);
                                                     break;
                                                 }
                                             }
                                             // Reached only when the loop ran past the end, so the
                                             // time is larger than all others; after a middle
                                             // insert, Count has grown and this test fails.
                                             if (i == _MotionItems.Count)
                                             {
                                                 _MotionItems.Add(item);

                                                 // send the detected motion to the report application automatically
                                                 if (_MotionSendtoELVEMEX && ELVEMEXStart)
                                                 {
                                                     // Built like a snap row, with the filter values in
                                                     // the plugin description.
                                                     PluginDescriptionModule.PluginDetails PD = new PluginDescriptionModule.PluginDetails();
                                                     PD._PluginTypeEnumerator = PluginDescriptionModule.PluginEnumerate.MotionDetectionPlugin;
                                                     PluginDescriptionModule.MotionDetectionPlugin MD = new PluginDescriptionModule.MotionDetectionPlugin();
                                                     MD.Brightness = _Brightness;
                                                     MD.Contrast = _Contrast;
                                                     MD.Gamma = _Gamma;
                                                     MD.Rotation = _Rotation;
                                                     MD.DeInterlace = _DeInterlace;
                                                     MD.DeInterlaceReverse = _DeInterlaceReverse;
                                                     PD._MotionDetectionPlugin = MD;
                                                     string PluginDescription = PluginDescriptionModule.PluginDetails.Serialize(PD);


                                                     DataRow row = _FrameTableShort.NewRow();
                                                     // The timestamp text comes from the motion item, not
                                                     // from the frame on screen.
                                                     row["timestamp"] = item.MotionTimeDT;
                                                     row["timeposition"] = opencveventclass.currentmotionposition / 1000;
                                                     row["plugindescription"] = PluginDescription;

                                                     MemoryStream ms = new MemoryStream();
                                                     // The frame stored is the one the detector reported
                                                     // with the motion, not the displayed Thumb.
                                                     opencveventclass.ThumbFrame.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                                     row["frame"] = ms.GetBuffer();
                                                     _FrameTableShort.Rows.Add(row);

                                                     // Each appended motion starts its own send thread,
                                                     // all posting the same shared table.
                                                     SnapReturnThread = new Thread(() => SnapReturnThreadFunction(_FrameTableShort));
                                                     SnapReturnThread.Name = "SnapReturnThread";
                                                     SnapReturnThread.Start();
                                                 }
                                             }
                                             System.Windows.Forms.Application.DoEvents();
                                         }
                                 ));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Returns a new 24-bit copy of the image with the text drawn on top, scaled so its box
        /// covers about PercentFill of the image area. With empty text or a non-positive fill it
        /// returns a plain copy. The caller owns the result.
        /// </summary>
        public static System.Drawing.Bitmap TextOverlay(System.Drawing.Image img, String OverlayText, 
                                                System.Drawing.Font OverlayFont, System.Drawing.Color OverlayColor, 
                                                bool AddAlpha, bool AddShadow, System.Drawing.ContentAlignment Position, float PercentFill)
        {
            //if the text is bigger than this image, we need to shrink the font size based on the measured area
            if (OverlayText != null && OverlayText.Length > 0 && PercentFill > 0)
            {

                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(img.Width, img.Height,
                                                            System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                // Draws the source into the new bitmap so the text is added on a copy and the
                // input is left untouched.
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                g.DrawImage(img, 0, 0);
                //alpha value (0 = transparent and 255 = opaque) (limit to 180 to pass through some transparency from base image
                int localAlpha = 255;
                // 180 lets the image show through the text; without alpha it is fully opaque.
                if (AddAlpha)
                    localAlpha = 180;

                System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(localAlpha, OverlayColor));

                // Typographic format measures without the default padding, so sizes match the
                // drawn text.
                System.Drawing.StringFormat strFormat = System.Drawing.StringFormat.GenericTypographic;

                //measure how big the text would be
                System.Drawing.SizeF overlaySize = g.MeasureString(OverlayText, OverlayFont, 100000, strFormat);

                //calculate a new font size to resize this text to fill the desired area
                //based on the ratio of the area (width*height) and this image (width*height)
                float localZoom = (float)System.Math.Sqrt(img.Width * img.Height * PercentFill / (overlaySize.Width * overlaySize.Height));
                // First zoom: for a 640 by 480 image, fill 0.7 and text measured at 40 by 20,
                // sqrt(307200 * 0.7 / 800) is about 16.4, so the font grows about 16.4 times.
                System.Drawing.FontStyle localStyle = OverlayFont.Style;
                System.Drawing.Font localFont = new System.Drawing.Font(OverlayFont.FontFamily, OverlayFont.Size * localZoom, localStyle);
                System.Console.WriteLine(String.Format("Starting Zoom: {0}, Font Size: {1}, Alpha: {2}", localZoom, localFont.Size, localAlpha));

                int charactersFit;
                int linesFit;

                // The square root of the fill is applied per side: 0.7 gives about 0.837, so width
                // and height limits together cover about 70 percent of the area.
                float subZoom = (float)System.Math.Sqrt(PercentFill);
                strFormat.FormatFlags = System.Drawing.StringFormatFlags.NoClip;
                strFormat.Trimming = System.Drawing.StringTrimming.Word;
                // The measuring box is 1.5 times the image height so overflow shows up in the
                // measured size instead of being clipped away.
                System.Drawing.SizeF targetSize = new System.Drawing.SizeF(img.Width * subZoom, img.Height * 1.5f);
                System.Console.WriteLine(String.Format("Target size: {0}, {1}", targetSize.Width, targetSize.Height));
                overlaySize = g.MeasureString(OverlayText, localFont, targetSize, strFormat, out charactersFit, out linesFit);

                //try to reduce the font size until the area required is no longer too large for the number of lines to draw and size of the area
                if (overlaySize.Height > (img.Height * subZoom) || overlaySize.Width > targetSize.Width) // if we have a problem (text too long)
                {
                    // Each pass divides the font size by how far the text overshoots. If the
                    // height is 500 against a limit of 400, the factor is 1.25 and a 40 point font
                    // becomes 32. Sizes above 16 are floored, and a size that did not shrink is
                    // cut by one point. The loop ends when the text fits or the size reaches 1.
                    do
                    {
                        System.Console.WriteLine(String.Format("Reducing font size: area required = {0}, {1}", overlaySize.Width, overlaySize.Height));
                        localZoom = System.Math.Max(overlaySize.Height / (img.Height * subZoom), overlaySize.Width / targetSize.Width); //measure how far over the limit we are
                        //divide our current local font size by the larger overlap factor (area or width overlap)
                        localZoom = localFont.Size / localZoom;
                        //if our new font size is >= 16 lets use full point size integer. less than 16 things start getting tiny
                        if (localZoom > 16) localZoom = (float)System.Math.Floor(localZoom); //full point font size integer
                        if (localZoom >= localFont.Size) localZoom--; //make sure we reduce size each time through the loop
                        //use our smaller font size to deal with remaining overlaping/ clipped text
                        localFont = new System.Drawing.Font(OverlayFont.FontFamily, localZoom, localStyle);
                        overlaySize = g.MeasureString(OverlayText, localFont, targetSize, strFormat, out charactersFit, out linesFit);
                    } while (localZoom > 1.0 && (overlaySize.Height > (img.Height * subZoom) || overlaySize.Width > targetSize.Width));
                }

                System.Console.WriteLine(String.Format("Final Font Size: {0}, area: {1}, {2}", localFont.Size, overlaySize.Width, overlaySize.Height));

                System.Drawing.RectangleF textArea;
                // Places the text box. For MiddleCenter on a 640 wide bitmap with 400 wide text, X
                // is 120. The other positions keep a margin of a fraction of the font size, and
                // any other value centres like MiddleCenter.
                switch (Position)
                {
                    case System.Drawing.ContentAlignment.TopLeft:
                        textArea = new System.Drawing.RectangleF(localFont.Size * 0.15f, localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.TopCenter:
                        textArea = new System.Drawing.RectangleF((bitmap.Width - overlaySize.Width) / 2, localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                        textArea = new System.Drawing.RectangleF(bitmap.Width - overlaySize.Width - localFont.Size * 0.1f, localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.MiddleLeft:
                        textArea = new System.Drawing.RectangleF(localFont.Size * 0.15f, (bitmap.Height - overlaySize.Height) / 2, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.MiddleCenter:
                        textArea = new System.Drawing.RectangleF((bitmap.Width - overlaySize.Width) / 2, (bitmap.Height - overlaySize.Height) / 2, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.MiddleRight:
                        textArea = new System.Drawing.RectangleF(bitmap.Width - overlaySize.Width - localFont.Size * 0.1f, (bitmap.Height - overlaySize.Height) / 2, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.BottomLeft:
                        textArea = new System.Drawing.RectangleF(localFont.Size * 0.15f, bitmap.Height - overlaySize.Height - localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.BottomCenter:
                        textArea = new System.Drawing.RectangleF((bitmap.Width - overlaySize.Width) / 2, bitmap.Height - overlaySize.Height - localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    case System.Drawing.ContentAlignment.BottomRight:
                        textArea = new System.Drawing.RectangleF(bitmap.Width - overlaySize.Width - localFont.Size * 0.1f, bitmap.Height - overlaySize.Height - localFont.Size * 0.1f, targetSize.Width, img.Height * subZoom);
                        break;
                    default:
                        textArea = new System.Drawing.RectangleF((bitmap.Width - overlaySize.Width) / 2, (bitmap.Height - overlaySize.Height) / 2, targetSize.Width, img.Height * subZoom);
                        break;
                }
                // Anti-aliasing applies to both the shadow and the main text drawn below.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                //in drop shadow text effect, shadow should be slightly transparent than overlay text
                if (AddShadow)
                {
                    // The shadow uses half the alpha, so 180 becomes 90, and sits up and left by 5
                    // percent of the font size; it is drawn first so the main text lies over it.
                    System.Drawing.SolidBrush shadowBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb((int)(localAlpha / 2.0), OverlayColor));
                    System.Drawing.RectangleF shadowArea = new System.Drawing.RectangleF((float)(textArea.X) - localFont.Size * 0.05f, (float)(textArea.Y) - localFont.Size * 0.05f, textArea.Width, textArea.Height);
                    g.DrawString(OverlayText, localFont, shadowBrush, shadowArea, strFormat);
                }
                //draw the text on top
                g.DrawString(OverlayText, localFont, drawBrush, textArea, strFormat);

                // Disposes the drawing objects but not the bitmap, which goes back to the caller.
                g.Dispose();
                drawBrush.Dispose();
                localFont.Dispose();
                return (System.Drawing.Bitmap)bitmap;
            }
            else
            {
                // Plain copy when there is nothing to draw, so callers always get a new bitmap.
                return new System.Drawing.Bitmap(img);
            }
        }


        //Send Message fector
        public bool SendPipeRequestELVEMEX(string message)
        {
            try
            {
                // Sends a text message to the ELVEMEX pipe endpoint with the binding's default
                // size limits and returns the host's answer; any failure, whether creating the
                // channel or calling, returns false.
                string address = "net.pipe://localhost/ELVEMEX/NetNamedPipeBindingHost";
                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                EndpointAddress ep = new EndpointAddress(address);
                IEWFService wcfCaller = ChannelFactory<IEWFService>.CreateChannel(binding, ep);
                using (wcfCaller as IDisposable)
                {
                    try
                    {
                        return wcfCaller.Message(message);

                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        //Send Frame Factor
        public bool SendPipeRequestELVEMEXData(int FileID, DataTable data)
        {
            try
            {
                // Posts a table to the same endpoint as the snap thread, but on the caller's
                // thread with an explicit file id, returning the host's result or false on
                // failure; it does not empty the table.
                string address = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";
                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                binding.MaxBufferSize = 2147483646;
                binding.MaxReceivedMessageSize = 2147483646;
                EndpointAddress ep = new EndpointAddress(address);
                IEWFPlayService wcfPlayCaller = ChannelFactory<IEWFPlayService>.CreateChannel(binding, ep);
                using (wcfPlayCaller as IDisposable)
                {
                    try
                    {
                        return wcfPlayCaller.ManualDataTable(FileID, _PositionID, data);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        #endregion // Helpers
    }

    #endregion // MainWindowViewModel

}
