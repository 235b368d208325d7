/*
 * Backs the main window. It either loads one still image or opens a video through ImageManipulator
 * and plays it frame by frame. The user can crop the picture and change brightness, contrast,
 * gamma, rotation, deinterlacing and the blur settings, and each change is passed to
 * MotionDeblur.DeblurThumb on a background thread. Frames and results come back through
 * ThumbFrameUpdated and DeblurredThumbFrameUpdated, which move onto the UI dispatcher, store GDI+
 * bitmaps and raise change notifications, so the BitmapImage properties re-encode them for
 * binding. Thumb holds the current source frame, _PreviewImage the deblur input and _ResultImage
 * the output. Snaps queue the output with serialized settings and send them over a named pipe, and
 * export writes the output to a file.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using opencvewf;
using FenreVik.Model;
using FenreVik.Properties;

using PluginDescriptionModule;

#endregion Using Directives

namespace FenreVik.ViewModel
{
    /// <summary>
    /// View model for the main window; its state lives in the fields below and is changed on the UI
    /// thread, except that the open, deblur and snap worker threads also read some fields.
    /// </summary>
    internal class MainWindowViewModel : WorkspaceViewModel
    {
        #region Fields
        /// <summary>
        /// Set when any command-line argument is exactly ELVEMEX; it only feeds the ELVEMEXStarted
        /// visibility.
        /// </summary>
        private bool ELVEMEXStart;
        /// <summary>
        /// Receives the preview bitmap through SetDeblurThumb, and its ThumbFrameUpdated event is
        /// handled by DeblurredThumbFrameUpdated, which turns the output into _ResultImage.
        /// </summary>
        private MotionDeblur MotionDeblurClass = new MotionDeblur();
        /// <summary>
        /// Created only by EncodeVideo, so it stays null in image-only mode; the frame-stepping
        /// commands, the click-to-seek handler and the timer check it before use.
        /// </summary>
        private ImageManipulator ImageManipulatorClass;

        /// <summary>
        /// Holds snapped frames that the pipe host has not yet accepted; WindowShown creates it
        /// only when a video file was given, with the columns timestamp, frame, timeposition and
        /// plugindescription.
        /// </summary>
        private DataTable _FrameTableShort;

        /// <summary>
        /// Paces playback; WindowShown attaches the Tick handler, and the interval starts at 40 ms
        /// and is replaced by 1000 / FPS once the video has been opened.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private Bitmap Thumb;
        /// <summary>
        /// Set by timer_Tick when it requests a frame and cleared only by the filtered branch of
        /// ThumbFrameUpdated, so ticks that arrive while a frame is still pending do nothing.
        /// </summary>
        private bool running = false;

        private int _Brightness;
        private int _Contrast;
        /// <summary>
        /// Gamma is kept in hundredths: 100 reads as 1.0 through the Gamma property, and this
        /// integer is what DeblurThumb and the snap description receive.
        /// </summary>
        private int _Gamma = 100;
        private int _Rotation;
        /// <summary>
        /// DeInterlace and DeInterlaceReverse are stored as 1 or 0 because DeblurThumb and the
        /// plugin description take integers.
        /// </summary>
        private int _DeInterlace;
        private int _DeInterlaceReverse;
        /// <summary>
        /// 1 while a crop is applied and 0 at full size; CropRectangle, IsCropped and the crop
        /// commands branch on it.
        /// </summary>
        private int _Crop = 0;
        /// <summary>
        /// Crop origin and size in Thumb pixels, set by ExecuteCropCommand and reset to the whole
        /// frame by ExecuteFullSizeCommand; they stay 0 until one of those runs.
        /// </summary>
        private int x = 0; private int y = 0; private int w = 0; private int h = 0;
        private double _BlurLength = 1.0;
        private double _BlurRotation = 0;
        private double _BlurSNR = 5.0;

        /// <summary>
        /// Dispatcher of the constructing thread; frame events and worker threads marshal every
        /// binding update and every timer change through it.
        /// </summary>
        Dispatcher _dispatcher;
        private Thread EncodeThread;
        private Thread SnapReturnThread;
        private Thread DeblurThread;
        /// <summary>
        /// DeblurLock makes deblur runs take turns, and DeblurGeneration counts requests, so only
        /// the newest waiting request does any work.
        /// </summary>
        private readonly object DeblurLock = new object();
        private int DeblurGeneration;

        private WindowState _MainWindowState;
        public bool CloseHandlerHandeled = false;

        private Rect _FullSizeRectangle;
        private Rect _CropRectangle;
        private int _ExportPosition;

        /// <summary>
        /// _SnapImage is the full frame shown in the snap view and _SnapPreviewImage the last
        /// snapped result; _PreviewImage is the bitmap handed to MotionDeblur and _ResultImage its
        /// output, overlay included.
        /// </summary>
        private Bitmap _SnapImage;
        private Bitmap _SnapPreviewImage;
        private Bitmap _PreviewImage;
        private Bitmap _ResultImage;
        private bool _isSnapped = false;

        private bool _IsPlaying;
        private int _VideoPosition;
        private int _RangeBeginPosition;
        private int _RangeEndPosition = 100;
        private int _CurrentDuration;
        private int _CurrentPosition;
        /// <summary>
        /// Position in ms of the frame the last ExecuteDeblurCommand started from; snaps store it
        /// as timeposition, while TimeStamp follows the newest frame.
        /// </summary>
        private int _PreviewPosition;

        private bool _ShowExport = false;
        /// <summary>
        /// Glyph on the maximise button; ExecuteMaximizeCommand swaps it together with the window
        /// state.
        /// </summary>
        private string _MainWindoMaximizeBox = "☐";

        /// <summary>
        /// Default save name in the user's Videos folder, given to the save dialog in the
        /// constructor.
        /// </summary>
        private string _RecordFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos) + "\\Deblurred_Video_Image";

        private System.Windows.Forms.SaveFileDialog SFD = new System.Windows.Forms.SaveFileDialog();

        private string _VideoFile = "";
        /// <summary>
        /// -1 means no FILEID or POSITIONID argument was given; SnapReturnThreadFunction contacts
        /// the host only when _VideoItemID is not -1.
        /// </summary>
        private int _VideoItemID = -1;
        private int _PositionID = -1;

        private string _Rectangle = "";

        /// <summary>
        /// Tab index reported by MainTab2; WindowShown sets it to 1 in image-only mode.
        /// </summary>
        private int _MainTab2 = 0;
        /// <summary>
        /// True when no video file was given, which hides the back button through BackBtVis.
        /// </summary>
        private bool _OnlyPic = false;
        Register Reg = new Register();
        /// <summary>
        /// Starts true and becomes false only when Reg.AlwaysRegistered succeeds in the
        /// constructor; while it is true every deblurred result gets a TRIAL overlay.
        /// </summary>
        private bool _trial = true;
        #endregion Fields

        #region Constructor
        public MainWindowViewModel(string[] args)
        {
            // Each argument is tested against every pattern on its own, so one value can match
            // several tests; when several existing file paths are given, the last one wins.
            if (args.Length > 0)
            {
                foreach (string argval in args)
                {
                    if (argval == "ELVEMEX")
                    {
                        ELVEMEXStart = true;
                    }
                    if (File.Exists(argval))
                    {
                        _VideoFile = argval;
                    }
                    //...FILEID=Value - defines the Database FileID to share data externally
                    //...POSITIONID=Value - defines the Database Position to share data externally
                    if ((argval.Length > 7) && (argval.Substring(0, 7) == "FILEID="))
                    {
                        // The length test above skips a bare FILEID=. FILEID=42 gives 42, and a
                        // non-numeric or out-of-range value makes Convert.ToInt32 throw, which is
                        // swallowed and leaves -1.
                        string num = argval.Substring(7, argval.Length - 7);
                        try { _VideoItemID = Convert.ToInt32(num); }
                        catch { }
                    }
                    // Same pattern for the eleven-character prefix POSITIONID=; POSITIONID=7 sets
                    // _PositionID to 7.
                    if ((argval.Length > 11) && (argval.Substring(0, 11) == "POSITIONID="))
                    {
                        string num = argval.Substring(11, argval.Length - 11);
                        try { _PositionID = Convert.ToInt32(num); }
                        catch { }
                    }
                }
            }

            // Captured before any worker thread exists; later marshalling from frame events and
            // threads targets the thread that built this object.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Set up Commands
            MinimizeCommand = new RelayCommand(param => this.ExecuteMinimizeCommand());

            MaximizeCommand = new RelayCommand(param => this.ExecuteMaximizeCommand());

            // Closing goes through RequestClose and not a RelayCommand; the handler runs the same
            // stop-and-wait as WindowClosing.
            this.RequestClose += new System.EventHandler(this.ExecuteCloseCommand);

            FrameOneCommand = new RelayCommand(param => this.ExecuteFrameOneCommand());

            FrameTenCommand = new RelayCommand(param => this.ExecuteFrameTenCommand());

            FrameSnapCommand = new RelayCommand(param => this.ExecuteFrameSnapCommand());

            PauseCommand = new RelayCommand(param => this.ExecutePauseCommand());

            PlayCommand = new RelayCommand(param => this.ExecutePlayCommand());

            ExportCommand = new RelayCommand(param => this.ExecuteExportCommand());

            CropCommand = new RelayCommand(param => this.ExecuteCropCommand());

            FullSizeCommand = new RelayCommand(param => this.ExecuteFullSizeCommand());

            DeblurCommand = new RelayCommand(param => this.ExecuteDeblurCommand());

            // The dialog is set up once and reused, so a later export starts from the last chosen
            // name.
            this.SFD.FileName = this._RecordFileName;
            this.SFD.Filter = FenreVik.Properties.Resources.OutputImageFilter;
            this.SFD.Title = FenreVik.Properties.Resources.SavePicFile;

            // Licensing gate: registered means no overlay, a passing trial check keeps _trial
            // true, and otherwise application shutdown is requested, although the constructor
            // still runs to its end.
            if (Reg.AlwaysRegistered())
            {
                _trial = false;
            }
            else if (Reg.CheckTrial())
            {
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// The setter raises nothing; ExecuteMinimizeCommand and ExecuteMaximizeCommand raise
        /// MainWindowState themselves after changing it.
        /// </summary>
        public WindowState MainWindowState
        { get { return _MainWindowState; } set { _MainWindowState = value; } }

        public string MainWindoMaximizeBox
        { get { return _MainWindoMaximizeBox; } set { _MainWindoMaximizeBox = value; } }

        public string ELVEMEXTitle
        {
            get { return "MotionDeblur Plugin - Forensic Video Report"; }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the export area keeps its layout space while it is not
        /// shown.
        /// </summary>
        public Visibility ShowExport
        {
            get { if (_ShowExport) return Visibility.Visible; else return Visibility.Hidden; }
        }

        /// <summary>
        /// Each read encodes the GDI+ bitmap as JPEG in memory and decodes it into a new
        /// BitmapImage. OnLoad makes WPF read the whole stream during EndInit, before the using
        /// block disposes it. A null source gives an empty BitmapImage.
        /// </summary>
        public BitmapImage SnapImage
        {
            get
            {
                BitmapImage bi = new BitmapImage();
                using (var ms = new MemoryStream())
                {
                    if (_SnapImage == null) return bi;
                    _SnapImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;

                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }
                return bi;
            }
        }

        /// <summary>
        /// The last snapped result is encoded the same way, and the view is refreshed when
        /// ExecuteFrameSnapCommand raises SnapPreviewImage.
        /// </summary>
        public BitmapImage SnapPreviewImage
        {
            get
            {
                BitmapImage bi = new BitmapImage();
                using (var ms = new MemoryStream())
                {
                    if (_SnapPreviewImage == null) return bi;
                    _SnapPreviewImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;

                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }
                return bi;
            }
        }

        /// <summary>
        /// Input image of the current deblur run, re-encoded on each read; the crop, full-size and
        /// deblur commands raise its change.
        /// </summary>
        public BitmapImage PreviewImage
        {
            get
            {
                BitmapImage bi = new BitmapImage();

                using (var ms = new MemoryStream())
                {
                    if (_PreviewImage == null) return bi;
                    _PreviewImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;

                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }
                return bi;
            }
        }

        /// <summary>
        /// Output of the last deblur run, overlay included. The JPEG round trip makes the display a
        /// lossy copy, while export saves _ResultImage directly.
        /// </summary>
        public BitmapImage ResultImage
        {
            get
            {
                BitmapImage bi = new BitmapImage();

                using (var ms = new MemoryStream())
                {
                    if (_ResultImage == null) return bi;
                    _ResultImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;

                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }
                return bi;
            }
        }

        /// <summary>
        /// IsPlaying and IsPaused are exact opposites of _IsPlaying, so the play and pause buttons
        /// swap.
        /// </summary>
        public Visibility IsPlaying
        {
            get { if (this._IsPlaying) return Visibility.Visible; else return Visibility.Collapsed; }
        }

        public Visibility IsPaused
        {
            get { if (!this._IsPlaying) return Visibility.Visible; else return Visibility.Collapsed; }
        }

        /// <summary>
        /// Visible when _trial is false, that is only after Reg.AlwaysRegistered returned true.
        /// </summary>
        public Visibility IsTrial
        {
            get
            {
                if (!_trial)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility ELVEMEXStarted
        {
            get
            { if (ELVEMEXStart) return Visibility.Visible; else return Visibility.Collapsed; }
        }

        /// <summary>
        /// Collapsed in the image-only mode that WindowShown sets up.
        /// </summary>
        public Visibility BackBtVis
        {
            get { if (!_OnlyPic) return Visibility.Visible; else return Visibility.Collapsed; }
        }

        /// <summary>
        /// Percent of the video, 0 to 100; ThumbFrameUpdated writes the field directly and raises
        /// the change itself.
        /// </summary>
        public int VideoPosition
        {
            get { return this._VideoPosition; }
            set
            {
                this._VideoPosition = value;
                base.OnPropertyChanged("VideoPosition");
            }
        }

        public int RangeBeginPosition
        {
            get { return this._RangeBeginPosition; }
            set
            {
                _RangeBeginPosition = value;
                base.OnPropertyChanged("RangeBeginPosition");
            }
        }

        public int RangeEndPosition
        {
            get { return this._RangeEndPosition; }
            set
            {
                _RangeEndPosition = value;
                base.OnPropertyChanged("RangeEndPosition");
            }
        }

        public int ExportPosition
        {
            get { return this._ExportPosition; }
            set
            {
                this._ExportPosition = value;
                base.OnPropertyChanged("ExportPosition");
            }
        }

        public string Rectangle
        {
            get { return this._Rectangle; }
            set { this._Rectangle = value; base.OnPropertyChanged("Rectangle"); }
        }
        /// <summary>
        /// Formats milliseconds as clock time by adding them to DateTime's zero value, so 3723000
        /// ms shows 01:02:03. HH is the hour of the day, so 25 hours would show 01.
        /// </summary>
        public string Duration
        {
            get
            {
                DateTime dateTime = new DateTime();
                dateTime = dateTime.AddMilliseconds(_CurrentDuration);
                return string.Format("{0:HH:mm:ss}", dateTime);
            }
        }

        /// <summary>
        /// Newest frame position in ms, formatted the same way; snaps copy this string into the
        /// timestamp column.
        /// </summary>
        public string TimeStamp
        {
            get
            {
                DateTime dateTime = new DateTime();
                dateTime = dateTime.AddMilliseconds(_CurrentPosition);
                return string.Format("{0:HH:mm:ss}", dateTime);
            }
        }

        /// <summary>
        /// Each deblur setting's setter stores the value and starts a new DeblurImage run. The
        /// message box catches only failures to start that run; errors inside the run are reported
        /// by DeblurImageThreadFunction.
        /// </summary>
        public int Brightness
        {
            get { return this._Brightness; }
            set
            {
                try
                {
                    _Brightness = value;
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("Brightness:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public int Contrast
        {
            get { return this._Contrast; }
            set {
                try
                {
                    this._Contrast = value;
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("Contrast:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Exposed as a double but stored in hundredths with truncation, so setting 1.257 stores
        /// 125 and reads back 1.25.
        /// </summary>
        public double Gamma
        {
            get { return (this._Gamma / 100.0); }
            set
            {
                try
                {
                    this._Gamma = (int)(value * 100.0);
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("Gamma:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public int Rotation
        {
            get { return this._Rotation; }
            set
            {
                try
                {
                    this._Rotation = value;
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("Rotation:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Maps the 1/0 integer to a bool in both directions; DeInterlaceReverse below does the
        /// same.
        /// </summary>
        public bool DeInterlace
        {
            get { if (_DeInterlace == 1) { return true; } else return false; }
            set
            {
                try
                {
                    if (value == true) { _DeInterlace = 1; } else { _DeInterlace = 0; }
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("DeInterlace:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        public bool DeInterlaceReverse
        {
            get { if (_DeInterlaceReverse == 1) { return true; } else return false; }
            set
            {
                try
                {
                    if (value == true) { _DeInterlaceReverse = 1; } else { _DeInterlaceReverse = 0; }
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("DeInterlaceReverse:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public Rect FullSizeRectangle
        {
            get { return this._FullSizeRectangle; }
            set
            {
                this._FullSizeRectangle = value;
                base.OnPropertyChanged("FullSizeRectangle");
            }
        }

        public Visibility IsCropped
        {
            get { if (_Crop == 1) { return Visibility.Visible; } else return Visibility.Collapsed; }
        }
        /// <summary>
        /// Always false; the crop commands raise its change, but the value never differs.
        /// </summary>
        public bool IsCroppedOff
        {
            get { return false; }
        }

        /// <summary>
        /// The getter returns image pixels, while the setter takes coordinates on the displayed
        /// picture. ratio is source width over display width and is used for both axes. A 1920-wide
        /// frame shown 960 wide gives ratio 2, so (10,20,100,50) becomes (20,40,200,100). When
        /// already cropped, the source is w wide and x,y are added, so the result still refers to
        /// the full Thumb.
        /// </summary>
        public Rect CropRectangle
        {
            get { return this._CropRectangle; }
            set
            {
                try
                {
                    System.Windows.Size size;
                    // In full-size mode _SnapImage supplies the width; after a filtered video
                    // frame it is the same bitmap as Thumb.
                    if (_Crop == 1) { size = new System.Windows.Size(w, h); }
                    else { size = new System.Windows.Size(_SnapImage.Width, _SnapImage.Height); }
                    System.Windows.Size displaysize = new System.Windows.Size((int)FullSizeRectangle.Width, (int)FullSizeRectangle.Height);
                    double ratio = 0;
                    ratio = (size.Width / displaysize.Width);
                    if (_Crop == 1) { this._CropRectangle = new Rect((x + value.X * ratio), (y + value.Y * ratio), value.Width * ratio, value.Height * ratio); }
                    else { this._CropRectangle = new Rect((value.X * ratio), (value.Y * ratio), value.Width * ratio, value.Height * ratio); }

                }
                catch (Exception e3)
                {
                    System.Windows.MessageBox.Show(string.Format("CropRectangle:\r\nMessage: {0}\r\n InnerException: {1}", e3.Message, e3.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Becomes true after the first snap and is not reset anywhere in this class.
        /// </summary>
        public bool isSnapped
        {
            get { return _isSnapped; }
            set
            {
                _isSnapped = value;
                OnPropertyChanged("isSnapped");
            }
        }

        public double BlurLength
        {
            get { return (double)this._BlurLength; }
            set
            {
                try
                {
                    _BlurLength = value;
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("BlurLength:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public double BlurRotation
        {
            get { return (double)this._BlurRotation; }
            set
            {
                try
                {
                    _BlurRotation = value;
                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("BlurRotation:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public double BlurSNR
        {
            get { return (double)this._BlurSNR; }
            set
            {
                try
                {
                    _BlurSNR = value;

                    DeblurImage();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(string.Format("BlurSmooth:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// The setter ignores values, so the bound tab index changes only when WindowShown raises
        /// MainTab2.
        /// </summary>
        public int MainTab2
        {
            set { }
            get { return _MainTab2; }
        }
        #endregion Properties

        #region EventHandlers
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Without a video file the app works on one still image: Thumb is the loaded file,
        /// _SnapImage is a clone, and cancelling the dialog closes the window. With a file, opening
        /// runs on EncodeThread while the snap table and the playback timer are prepared here.
        /// </summary>
        public void WindowShown(object sender, EventArgs e)
        {

            if (_VideoFile == "")
            {
                _MainTab2 = 1; _OnlyPic = true;
                OnPropertyChanged("MainTab2");
                OnPropertyChanged("BackBtVis");
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = FenreVik.Properties.Resources.InputImageFilter;
                ofd.Title = FenreVik.Properties.Resources.OpenPicFile;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.Thumb = (Bitmap)Bitmap.FromFile(ofd.FileName);
                    this._SnapImage = (Bitmap)Thumb.Clone();

                    // Starts a first deblur run with the current defaults, because in this mode no
                    // manipulator exists to deliver frame events.
                    ExecuteDeblurCommand();
                }
                else
                {
                    CloseCommand.Execute(null);
                }
            }
            else
            {
                EncodeVideo();
                // Built only on this branch, so snapping needs a video; the column types match
                // what ExecuteFrameSnapCommand writes.
                _FrameTableShort = new DataTable("framerecord");
                this._FrameTableShort.Columns.Add(new DataColumn("timestamp", Type.GetType("System.String")));
                this._FrameTableShort.Columns.Add(new DataColumn("frame", Type.GetType("System.Byte[]")));
                this._FrameTableShort.Columns.Add(new DataColumn("timeposition", Type.GetType("System.Double")));
                this._FrameTableShort.Columns.Add(new DataColumn("plugindescription", Type.GetType("System.String")));
                this.timer.Tick += new EventHandler(timer_Tick);
                // 40 ms applies until EncodeThreadFunction sets the interval from the frame rate;
                // the timer does not run until PlayCommand starts it.
                this.timer.Interval = 40;

            }
        }

        /// <summary>
        /// Stops playback and releases the video source, then blocks the UI thread for 250 ms
        /// before the window closes.
        /// </summary>
        public void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseCommand.Execute(null);
        }

        public void WindowMaximizeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }

        /// <summary>
        /// Seeks by clicking the progress bar. Ctrl+click passes 0 to GetThumb, and a plain click
        /// passes the clicked percent. Nothing happens before the first frame has arrived, because
        /// Thumb is still null.
        /// </summary>
        public void VideoPositionClicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Thumb == null) { return; }
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (ImageManipulatorClass != null)
                    {
                        if (Thumb != null) Thumb.Dispose();
                        this.ImageManipulatorClass.GetThumb(0);
                    }
                }
                else
                {
                    // Integer arithmetic truncates: a click at X=150 on a 600-pixel bar gives
                    // 150*100/600 = 25. A zero ActualWidth throws DivideByZeroException, which
                    // reaches the catch below.
                    int newposition = (int)e.GetPosition((System.Windows.Controls.ProgressBar)sender).X * 100 / (int)((System.Windows.Controls.ProgressBar)sender).ActualWidth;
                    if (ImageManipulatorClass != null)
                    {
                        if (Thumb != null) Thumb.Dispose();
                        this.ImageManipulatorClass.GetThumb(newposition);
                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("VideoPositionClicked:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }
        }
        #endregion Eventhandlers

        #region Public Commands
        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }
        public ICommand FrameOneCommand { get; private set; }
        public ICommand FrameTenCommand { get; private set; }
        public ICommand FrameSnapCommand { get; private set; }
        public ICommand PauseCommand { get; private set; }
        public ICommand PlayCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand ExportFrameCommand { get; private set; }
        public ICommand CropCommand { get; private set; }
        public ICommand FullSizeCommand { get; private set; }
        public ICommand DeblurCommand { get; private set; }
        #endregion Public Commands

        #region Commands
        public void ExecuteMinimizeCommand()
        {
            this.MainWindowState = WindowState.Minimized;
            OnPropertyChanged("MainWindowState");
        }
        /// <summary>
        /// Only toggles between Normal and Maximized; from Minimized nothing changes, but both
        /// notifications are still raised.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            if (MainWindowState == WindowState.Normal) { this.MainWindowState = WindowState.Maximized; this.MainWindoMaximizeBox = "❐"; }
            else if (MainWindowState == WindowState.Maximized) { this.MainWindowState = WindowState.Normal; this.MainWindoMaximizeBox = "☐"; }
            OnPropertyChanged("MainWindowState");
            OnPropertyChanged("MainWindoMaximizeBox");
        }

        /// <summary>
        /// Starts over from the current frame: preview and result become separate copies of Thumb,
        /// MotionDeblur gets the preview as its source, and the frame's position is kept for snaps.
        /// </summary>
        public void ExecuteDeblurCommand()
        {
            if (Thumb != null)
            {
                this._PreviewImage = (Bitmap)Thumb.Clone();
                this._ResultImage = (Bitmap)Thumb.Clone();
                MotionDeblurClass.SetDeblurThumb(this._PreviewImage);
                _PreviewPosition = _CurrentPosition;

                OnPropertyChanged("PreviewImage");
                OnPropertyChanged("ResultImage");

                DeblurImage();
            }
        }

        /// <summary>
        /// Each call starts a new thread. With three quick slider moves the counter reaches 1, 2
        /// and 3; if run 1 is still busy when 2 and 3 arrive, whichever waiting thread gets the
        /// lock first, only generation 3 passes the check and works.
        /// </summary>
        private void DeblurImage()
        {

            // The lambda reads the fields once it holds the lock, so each deblur run works on one
            // consistent set of settings. Runs do not overlap, and a run superseded by a later
            // change is skipped.
            int generation = Interlocked.Increment(ref DeblurGeneration);
            DeblurThread = new Thread(() =>
            {
                lock (DeblurLock)
                {
                    if (generation != Thread.VolatileRead(ref DeblurGeneration)) return;
                    this.DeblurImageThreadFunction(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _BlurLength, _BlurRotation, _BlurSNR);
                }
            });
            DeblurThread.Name = "DeblurThread";
            // Removing before adding keeps exactly one subscription however often this runs;
            // without it, each call would add another handler and every result would be processed
            // repeatedly.
            this.MotionDeblurClass.ThumbFrameUpdated -= new System.EventHandler(this.DeblurredThumbFrameUpdated);
            this.MotionDeblurClass.ThumbFrameUpdated += new System.EventHandler(this.DeblurredThumbFrameUpdated); //register ThumbFrameUpdated event handler

            // Start thread
            DeblurThread.Start();

        }

        /// <summary>
        /// Runs on DeblurThread while DeblurLock is held. Integer settings are widened to double
        /// for DeblurThumb, and any exception is shown from this worker thread instead of ending
        /// the process.
        /// </summary>
        private void DeblurImageThreadFunction(int Brightness, int Contrast, int Gamma, int Rotation, int DeInterlace, int DeInterlaceReverse, double BlurLength, double BlurRotation, double BlurSNR)
        {
            try
            {
                this.MotionDeblurClass.DeblurThumb((double)Brightness, (double)Contrast, (double)Gamma, Rotation, DeInterlace, DeInterlaceReverse, BlurLength, BlurRotation, BlurSNR);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("DeblurImageThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// The manipulator is created and ThumbFrameUpdated subscribed before EncodeThread starts,
        /// so the thread's first GetThumb call already has a listener.
        /// </summary>
        private void EncodeVideo()
        {
            this.EncodeThread = new Thread(() => this.EncodeThreadFunction(_VideoFile, _Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace));
            // Set thread properties
            this.EncodeThread.Name = "EncodeThread";

            this.ImageManipulatorClass = new ImageManipulator(); //create object for video image manipulation
            ImageManipulatorClass.ThumbFrameUpdated += new System.EventHandler(this.ThumbFrameUpdated); //register ThumbFrameUpdated event handler

            // Start thread
            this.EncodeThread.Start();

        }

        /// <summary>
        /// Opens the video off the UI thread. Parameters are reset to the same values
        /// ThumbFrameUpdated uses for raw frames, the file is initialised, GetThumb(0) is called,
        /// and the timer interval comes from the frame rate. 25 fps gives 40 ms and 30 fps gives 33
        /// ms by integer division. The timer is set through the dispatcher because it belongs to
        /// the UI thread.
        /// </summary>
        private void EncodeThreadFunction(string VideoFileName, int Brightness, int Contrast, int Gamma, int Rotation, int DeInterlace)
        {
            try
            {
                ImageManipulatorClass.ImageManipulatorSetParameter(0.0, 0.0, 100.0, 0, 0, 0, 0, 0, 0, 1, 1);
                ImageManipulatorClass.ImageManipulatorInit(VideoFileName, 0);

                ImageManipulatorClass.GetThumb(0);
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    timer.Interval = 1000 / ImageManipulatorClass.GetFPS();
                })
                );

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("EncodeThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// In image-only mode only the timer is stopped, because the manipulator is null.
        /// </summary>
        private void ExecuteStopCommand()
        {
            try
            {
                timer.Enabled = false;
                if (this.ImageManipulatorClass != null) { this.ImageManipulatorClass.Release(); }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// RequestClose handler with the same stop and 250 ms wait as WindowClosing.
        /// </summary>
        private void ExecuteCloseCommand(Object sender, EventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250);
        }

        /// <summary>
        /// Does nothing before the first frame; otherwise it stops the timer and calls FilterThumb
        /// on the manipulator for the frame on screen.
        /// </summary>
        private void ExecutePauseCommand()
        {
            if (this.Thumb == null) { return; }
            this.timer.Stop();
            this._IsPlaying = false;
            ImageManipulatorClass.FilterThumb();

            OnPropertyChanged("IsPlaying");
            OnPropertyChanged("IsPaused");
        }

        /// <summary>
        /// Starting the timer is all play does; from then on timer_Tick requests the frames.
        /// </summary>
        private void ExecutePlayCommand()
        {
            if (this.Thumb == null) { return; }
            this.timer.Start();
            this._IsPlaying = true;
            OnPropertyChanged("IsPlaying");
            OnPropertyChanged("IsPaused");
        }

        /// <summary>
        /// Steps one frame: the current bitmap is disposed and NextThumb asks the manipulator,
        /// whose ThumbFrameUpdated event is handled below, for the next one.
        /// </summary>
        private void ExecuteFrameOneCommand()
        {
            try
            {
                if (ImageManipulatorClass != null)
                {
                    if (Thumb != null) Thumb.Dispose();
                    this.ImageManipulatorClass.NextThumb();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameOneCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Ten NextThumb calls in a row, with no wait for frame events in between; Thumb is
        /// disposed before each call.
        /// </summary>
        private void ExecuteFrameTenCommand()
        {
            try
            {
                if (ImageManipulatorClass != null)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        if (Thumb != null) Thumb.Dispose();
                        this.ImageManipulatorClass.NextThumb();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameTenCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Records the current result. The settings, including the crop box and gamma in
        /// hundredths, are serialised through PluginDetails into one string. A row with the time,
        /// that string and the JPEG bytes of _ResultImage is appended to _FrameTableShort, and the
        /// result is also kept as _SnapPreviewImage.
        /// </summary>
        private void ExecuteFrameSnapCommand()
        {
            try
            {
                if (Thumb != null)
                {
                    PluginDetails pd = new PluginDetails();
                    pd._PluginTypeEnumerator = PluginDetails.PluginType.MotionDeblur;
                    pd._MotionDeblurPlugin = new MotionDeblurPlugin();
                    pd._MotionDeblurPlugin.Brightness = this._Brightness;
                    pd._MotionDeblurPlugin.Contrast = this._Contrast;
                    pd._MotionDeblurPlugin.Gamma = this._Gamma;
                    pd._MotionDeblurPlugin.Rotation = this._Rotation;
                    pd._MotionDeblurPlugin.x = this.x;
                    pd._MotionDeblurPlugin.y = this.y;
                    pd._MotionDeblurPlugin.w = this.w;
                    pd._MotionDeblurPlugin.h = this.h;
                    pd._MotionDeblurPlugin.BlurLength = this._BlurLength;
                    pd._MotionDeblurPlugin.BlurSNR = this._BlurSNR;
                    pd._MotionDeblurPlugin.BlurRotation = this._BlurRotation;
                    pd._MotionDeblurPlugin.DeInterlace = this._DeInterlace;
                    pd._MotionDeblurPlugin.DeInterlaceReverse = this._DeInterlaceReverse;

                    string sr = PluginDetails.Serialize(pd);

                    DataRow row = this._FrameTableShort.NewRow();
                    // timestamp comes from the newest frame and timeposition from the frame the
                    // deblur started from; integer division turns ms into whole seconds, so 65400
                    // ms is stored as 65.
                    row["timestamp"] = this.TimeStamp;
                    row["plugindescription"] = sr;
                    row["timeposition"] = this._PreviewPosition / 1000;
                    MemoryStream msstream = new MemoryStream();
                    _ResultImage.Save(msstream, ImageFormat.Jpeg);
                    row["frame"] = msstream.GetBuffer();
                    this._FrameTableShort.Rows.Add(row);

                    // The copy is made on the UI thread before the worker starts, so the worker
                    // gets its own rows while the live table can gain rows during the send.
                    DataTable _FrameTableSend = this._FrameTableShort.Copy();
                    SnapReturnThread = new Thread(() => this.SnapReturnThreadFunction(_FrameTableSend));
                    SnapReturnThread.Name = "SnapReturnThread";

                    // Start thread
                    SnapReturnThread.Start();

                    _SnapPreviewImage = (Bitmap)_ResultImage.Clone();

                    OnPropertyChanged("SnapPreviewImage");
                    isSnapped = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameSnapCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends the copied rows over a local named pipe with security mode None, only when the
        /// copy has rows and a FILEID was given. Errors from building the channel or from the call
        /// are swallowed, so the user sees nothing.
        /// </summary>
        private void SnapReturnThreadFunction(DataTable _FrameTableReturn)
        {
            try
            {
                if ((_FrameTableReturn.Rows.Count > 0) && (_VideoItemID != -1))
                {
                    try
                    {

                        string address = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";

                        var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                        {
                            binding.MaxBufferSize = 2147483646; //Int32.MaxValue-1;
                            binding.MaxReceivedMessageSize = 2147483646; //Int32.MaxValue-1;
                        }

                        var endpoint = new EndpointAddress(address);

                        EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService proxy = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService>.CreateChannel(binding, endpoint);
                        // Disposing the channel through IDisposable closes it when the block ends.
                        using (proxy as IDisposable)
                        {
                            try
                            {
                                proxy.ManualDataTable(_VideoItemID, _PositionID, _FrameTableReturn);

                                // Removes from the front as many rows as were sent, since snaps
                                // append at the end. If 3 rows were sent while a fourth was
                                // snapped, Math.Min(3, 4) - 1 = 2, so indices 2, 1 and 0 go and
                                // the new row stays.
                                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    // The sent rows are removed on the UI thread and only after
                                    // the host accepted the call. If the call fails, the rows
                                    // remain and are sent again with the next snap.
                                    for (int i = Math.Min(_FrameTableReturn.Rows.Count, _FrameTableShort.Rows.Count) - 1; i >= 0; i--) _FrameTableShort.Rows.RemoveAt(i);
                                })
                                );
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("SnapReturnThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Opens the save dialog unless _ShowExport is set; cancelling the dialog does nothing.
        /// </summary>
        private void ExecuteExportCommand()
        {
            if (_ShowExport) return;
            if (SFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportVideo(SFD.FileName);       // start export process
            }
        }
        /// <summary>
        /// Chooses the encoder from the dialog's extension in lower case; only .jpg, .png and .bmp
        /// write a file, and any other extension saves nothing. ExportFileName is the path written,
        /// equal to SFD.FileName when called from ExecuteExportCommand.
        /// </summary>
        private void ExportVideo(string ExportFileName)
        {
            try
            {
                FileInfo fi = new FileInfo(SFD.FileName);

                if (fi.Extension.ToLower() == ".jpg")
                {
                    this._ResultImage.Save(ExportFileName, ImageFormat.Jpeg);
                }
                if (fi.Extension.ToLower() == ".png")
                {
                    this._ResultImage.Save(ExportFileName, ImageFormat.Png);
                }
                if (fi.Extension.ToLower() == ".bmp")
                {
                    this._ResultImage.Save(ExportFileName, ImageFormat.Bmp);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExportVideo:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        /// <summary>
        /// Applies the crop chosen on the display. CropRectangle is already in Thumb pixels, so it
        /// is truncated to integers, stored in x, y, w and h, and cut from Thumb into new preview
        /// and result bitmaps before a deblur run starts on the cropped preview. A zero or negative
        /// width or height changes nothing, and a box reaching past Thumb makes Clone throw, which
        /// the catch reports.
        /// </summary>
        private void ExecuteCropCommand()
        {
            try
            {
                if (this.CropRectangle.Width > 0)
                {
                    if (this.CropRectangle.Height > 0)
                    {
                        _Crop = 1; OnPropertyChanged("IsCroppedOff"); OnPropertyChanged("IsCropped");
                        x = (int)CropRectangle.X; y = (int)CropRectangle.Y; w = (int)CropRectangle.Width; h = (int)CropRectangle.Height;
                        // Clone with a RectangleF copies only that region in Thumb's pixel format;
                        // preview and result are separate copies, so MotionDeblur works on one
                        // while the other is displayed.
                        _PreviewImage = Thumb.Clone(new System.Drawing.RectangleF(x, y, w, h), Thumb.PixelFormat);

                        _ResultImage = Thumb.Clone(new System.Drawing.RectangleF(x, y, w, h), Thumb.PixelFormat);

                        OnPropertyChanged("PreviewImage");
                        OnPropertyChanged("ResultImage");

                        MotionDeblurClass.SetDeblurThumb(_PreviewImage);
                        DeblurImage();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteCropCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns to the whole frame: the crop flag is cleared, the box is set to Thumb's size,
        /// and preview and result are rebuilt from full copies before a new deblur run.
        /// </summary>
        private void ExecuteFullSizeCommand()
        {
            try
            {
                OnPropertyChanged("IsCroppedOff");
                _Crop = 0;
                x = 0; y = 0; w = Thumb.Width; h = Thumb.Height;
                _PreviewImage = (Bitmap)Thumb.Clone();
                _ResultImage = (Bitmap)Thumb.Clone();

                OnPropertyChanged("PreviewImage");
                OnPropertyChanged("ResultImage");

                MotionDeblurClass.SetDeblurThumb(_PreviewImage);
                DeblurImage();
                OnPropertyChanged("IsCropped");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFullSizeCommand:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Event handler for timer tick
        private void timer_Tick(object sender, System.EventArgs e)
        {
            // The running flag skips ticks while a frame is pending. The previous frame is
            // disposed and a collection forced before NextThumb decodes the next frame, so old
            // frame memory does not pile up during playback.
            try
            {
                if (ImageManipulatorClass != null && !running)
                {
                    running = true;
                    if (Thumb != null) Thumb.Dispose();
                    Thumb = null;
                    GC.Collect();

                    ImageManipulatorClass.NextThumb();
                }

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("timer_Tick:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Thumb frame updated event processing
        // Bitmap and Position updated event processing
        public void ThumbFrameUpdated(object sender, System.EventArgs e)
        {
            // Handles manipulator frames in two passes told apart by Filter. A raw frame becomes
            // Thumb, the parameters are reset and FilterThumb is requested. A filtered frame
            // becomes both Thumb and _SnapImage (one object), updates position, duration and time,
            // and clears running so the timer can request the next frame. Invoke blocks the
            // raising thread until the UI thread has run the block.
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    if (!opencveventclass.Filter)
                    {
                        this.Thumb = opencveventclass.ThumbFrame;
                        ImageManipulatorClass.ImageManipulatorSetParameter(0.0, 0.0, 100.0, 0, 0, 0, 0, 0, 0, 1, 1);
                        if (this.Thumb != null)
                        {
                            ImageManipulatorClass.FilterThumb();
                        }
                    }
                    else
                    {

                        Thumb = opencveventclass.ThumbFrame;

                        this._SnapImage = Thumb;

                        // Progress as a truncated percent: Progress 450 of ProgressMax 1800 gives
                        // 25.
                        this._VideoPosition = (opencveventclass.Progress * 100 / opencveventclass.ProgressMax);
                        this._CurrentDuration = opencveventclass.duration;
                        this._CurrentPosition = opencveventclass.currentposition;

                        OnPropertyChanged("VideoPosition");

                        OnPropertyChanged("Duration");
                        OnPropertyChanged("TimeStamp");
                        OnPropertyChanged("SnapImage");
                        // DoEvents pumps pending window messages so the notifications above are
                        // handled before running is cleared.
                        System.Windows.Forms.Application.DoEvents();
                        GC.Collect();
                        running = false;
                    }
                })
                );

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ThumbFrameUpdated:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Deblurred Thumb frame updated event processing
        public void DeblurredThumbFrameUpdated(object sender, System.EventArgs e)
        {
            // Receives each MotionDeblur output on the UI thread and makes it _ResultImage. In
            // trial mode the output is replaced by a copy with a centred, white, semi-transparent
            // TRIAL overlay with shadow, sized to about 70 % of the area.
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    this._ResultImage = opencveventclass.ThumbFrame;

                    if (_trial)
                    {
                        // float.Parse uses the current culture, so "1,7" reads as 1.7 where the
                        // comma is the decimal separator. TextOverlay rescales the font from the
                        // measured text, so this size mainly sets the measurement it scales from.
                        float FontSize = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("2.0") : float.Parse("1,7");
                        Font OverlayFont = new System.Drawing.Font("Impact", FontSize);

                        System.Drawing.Color OverlayColor = System.Drawing.Color.White;

                        _ResultImage = TextOverlay(_ResultImage, "TRIAL", OverlayFont, OverlayColor, true, true, System.Drawing.ContentAlignment.MiddleCenter, 0.7f);

                    }
                    OnPropertyChanged("ResultImage");

                })
                );

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ThumbFrameUpdated:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Export Progress State event processing
        public void ExportProgressState(object sender, System.EventArgs e)
        {
            // Turns save progress into percent, so 30 of 120 gives 25. When SaveProgress exceeds
            // SaveProgressMax the previous value stays, but the change is still raised.
            try
            {
                opencveventhandler opencveventclass = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (opencveventclass.SaveProgress <= opencveventclass.SaveProgressMax)
                    {
                        this._ExportPosition = (opencveventclass.SaveProgress * 100 / opencveventclass.SaveProgressMax);
                    }
                    OnPropertyChanged("ExportPosition");
                    System.Windows.Forms.Application.DoEvents();
                })
                );

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Returns a new 24-bit RGB bitmap with img drawn at the origin and OverlayText on top. The
        /// text is sized to cover about PercentFill of the image area within a box
        /// sqrt(PercentFill) times the image's width and height. Null or empty text, or PercentFill
        /// of 0 or less, returns a plain copy; img itself is not changed.
        /// </summary>
        public static System.Drawing.Bitmap TextOverlay(System.Drawing.Image img, string OverlayText, System.Drawing.Font OverlayFont, System.Drawing.Color OverlayColor, bool AddAlpha, bool AddShadow, System.Drawing.ContentAlignment Position, float PercentFill)
        {
            if (OverlayText != null && OverlayText.Length > 0 && PercentFill > 0)
            {
                Bitmap bitmap = new Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                Graphics graphic = Graphics.FromImage(bitmap);
                graphic.DrawImage(img, 0, 0);

                int Alpha = 255;
                // AddAlpha makes the text semi-transparent at 180 of 255, and the shadow uses half
                // of whichever alpha is chosen.
                if (AddAlpha) Alpha = 180;
                System.Drawing.SolidBrush ForeBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(Alpha, OverlayColor));
                System.Drawing.StringFormat strformat = StringFormat.GenericTypographic;       // Set the alignment

                //Do an initial measurement of the string in given font...
                SizeF stsz = graphic.MeasureString(OverlayText, OverlayFont, img.Width, strformat);

                //Calculate the maximum size of the text for one that takes up the whole image
                //...proportionately even!
                float Zoom = (float)Math.Sqrt(((double)(img.Width * img.Height) * PercentFill) / (stsz.Width * stsz.Height));

                System.Drawing.FontStyle fstyle = OverlayFont.Style;
                // The initial Zoom sets the measured text area equal to the wanted share of the
                // image. For a 640×480 image, PercentFill 0.7 and text measured at 20×6, Zoom =
                // sqrt(640*480*0.7 / 120) ≈ 42.3, so a 2-point font grows to about 84.7 points.
                System.Drawing.Font fnt = new System.Drawing.Font(OverlayFont.FontFamily, OverlayFont.Size * Zoom, fstyle);
                Console.WriteLine("Starting Zoom: " + Zoom + ", Font Size: " + fnt.Size + ", Alpha: " + Alpha);

                //Now test a measurement, with wrapping...
                int charFit;
                int linesFilled;
                // Wrap is the side factor of the fill share: sqrt(0.7) ≈ 0.837 lets the text use
                // about 83.7 % of the width and height. The layout height of 1.5 × image height
                // only lets wrapping be measured; the real limit is height × Wrap.
                float Wrap = (float)Math.Sqrt(PercentFill);

                strformat.FormatFlags = StringFormatFlags.NoClip;

                strformat.Trimming = StringTrimming.Word;
                SizeF LayoutArea = new SizeF(img.Width * Wrap, img.Height * 1.5f);
                Console.WriteLine("Target size: " + LayoutArea.Width + ", " + LayoutArea.Height);

                // Measures the enlarged font inside the layout box with word trimming, which gives
                // the size actually needed after wrapping.
                stsz = graphic.MeasureString(OverlayText, fnt, LayoutArea, strformat, out charFit, out linesFilled);

                //If we're too large, try again with a smaller size...
                if (stsz.Height > (float)(img.Height * Wrap) || stsz.Width > (float)LayoutArea.Width)
                {
                    do
                    {
                        Console.WriteLine("Reducing font size: area required = " + stsz.Width + ", " + stsz.Height);
                        // Each pass shrinks by the larger overshoot. Text needing 600 of 535.5
                        // available width gives a factor of about 1.12, so 84.7 points become
                        // about 75.6, which is floored to 75 because it is above 16.
                        Zoom = Math.Max(stsz.Height / (img.Height * Wrap), stsz.Width / LayoutArea.Width);
                        Zoom = (float)fnt.Size / Zoom;
                        if (Zoom > 16.0f)
                            Zoom = (float)Math.Floor((double)Zoom);  //Don't resort to sizes like 7.3
                        // If the new size is not smaller than the current one, a point is taken
                        // off, so each pass shrinks. The loop ends once the text fits or Zoom
                        // reaches 1 or less.
                        if (Zoom >= fnt.Size)
                            Zoom -= 1;
                        fnt = new System.Drawing.Font(OverlayFont.FontFamily, Zoom, fstyle);
                        stsz = graphic.MeasureString(OverlayText, fnt, LayoutArea, strformat, out charFit, out linesFilled);
                    }
                    while (Zoom > 1.0f && (stsz.Height > (float)(img.Height * Wrap) || stsz.Width > (float)LayoutArea.Width));
                }
                Console.WriteLine("Final Font Size: " + fnt.Size + ", area: " + stsz.Width + ", " + stsz.Height);

                //What position to place the string?
                //...because of wordwrap, we need to use the whole width,
                //and move the X position to center or right justify...
                RectangleF rect;
                // Offsets use the measured text size, but the rectangle keeps the full layout
                // width, so wrapped lines break the same way when drawn. Left edges are inset by
                // 15 % of the font size and the others by 10 %; unknown alignments fall back to
                // centred.
                switch (Position)
                {
                    case System.Drawing.ContentAlignment.TopLeft:
                        rect = new RectangleF(fnt.Size * 0.15f, fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.TopCenter:
                        rect = new RectangleF((bitmap.Width - stsz.Width) / 2, fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                        rect = new RectangleF((bitmap.Width - stsz.Width) - fnt.Size * 0.1f, fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.MiddleLeft:
                        rect = new RectangleF(fnt.Size * 0.15f, (bitmap.Height - stsz.Height) / 2,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.MiddleCenter:
                        rect = new RectangleF((bitmap.Width - stsz.Width) / 2, (bitmap.Height - stsz.Height) / 2,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.MiddleRight:
                        rect = new RectangleF((bitmap.Width - stsz.Width) - fnt.Size * 0.1f, (bitmap.Height - stsz.Height) / 2,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.BottomLeft:
                        rect = new RectangleF(fnt.Size * 0.15f, (bitmap.Height - stsz.Height) - fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.BottomCenter:
                        rect = new RectangleF((bitmap.Width - stsz.Width) / 2, (bitmap.Height - stsz.Height) - fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    case System.Drawing.ContentAlignment.BottomRight:
                        rect = new RectangleF((bitmap.Width - stsz.Width) - fnt.Size * 0.1f, (bitmap.Height - stsz.Height) - fnt.Size * 0.1f,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                    default:
                        rect = new RectangleF((bitmap.Width - stsz.Width) / 2, (bitmap.Height - stsz.Height) / 2,
                                    LayoutArea.Width, img.Height * Wrap);
                        break;
                }

                graphic.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The shadow is drawn first, shifted up and left by 5 % of the font size at half
                // alpha, so the main text covers it.
                if (AddShadow)
                {
                    System.Drawing.SolidBrush ShadowBrush = new System.Drawing.SolidBrush
                    (System.Drawing.Color.FromArgb((int)((double)Alpha / 2.0), OverlayColor));
                    RectangleF Shadowrect = new RectangleF(rect.X - fnt.Size * 0.05f, rect.Y - fnt.Size * 0.05f,
                        rect.Width, rect.Height);
                    graphic.DrawString(OverlayText, fnt, ShadowBrush, Shadowrect, strformat);
                }

                graphic.DrawString(OverlayText, fnt,
                            ForeBrush, rect, strformat);
                // The Graphics, the main brush and the scaled font are disposed here; the caller
                // owns the returned bitmap.
                graphic.Dispose();
                ForeBrush.Dispose();
                fnt.Dispose();
                return bitmap;
            }
            return new Bitmap(img);
        }

        /// <summary>
        /// Sends one text message over a local named pipe with security mode None and returns the
        /// host's answer. A failure to build the channel or an exception from the call yields
        /// false.
        /// </summary>
        public bool SendPipeRequestELVEMEX(string message)
        {
            try
            {
                string address = "net.pipe://localhost/ELVEMEX/NetNamedPipeBindingHost";

                var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);

                var endpoint = new EndpointAddress(address);
                EWF.NetNamedPipeBinding.Interfaces.IEWFService proxy = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFService>.CreateChannel(binding, endpoint);
                using (proxy as IDisposable)
                {
                    try
                    {
                        return proxy.Message(message);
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

        /// <summary>
        /// Sends a DataTable to the same host and operation that SnapReturnThreadFunction uses,
        /// with the FileID given here and _PositionID from the command line. The raised size limits
        /// let tables carry JPEG frames, and any exception yields false.
        /// </summary>
        public bool SendPipeRequestELVEMEXData(int FileID, DataTable data)
        {
            try
            {
                string address = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";

                var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                {
                    binding.MaxBufferSize = 2147483646; //Int32.MaxValue-1;
                    binding.MaxReceivedMessageSize = 2147483646; //Int32.MaxValue-1;
                }


                var endpoint = new EndpointAddress(address);

                EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService proxy = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService>.CreateChannel(binding, endpoint);
                using (proxy as IDisposable)
                {
                    try
                    {
                        return proxy.ManualDataTable(FileID, this._PositionID, data);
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




        #endregion Commands


    }
}
