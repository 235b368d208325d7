/*
 * Plays one video file through a FrameAverager, applies image filters and an optional crop to the
 * current frame, averages frames over a chosen range, and sends snapped frames to a host process
 * over named pipes. Command-line arguments supply the file and the item and position identifiers.
 * WindowLoaded starts a background thread that opens the video, and a Forms timer then steps
 * frames while playing. FrameAverager events arrive from other threads; each handler marshals onto
 * the captured UI dispatcher, replaces the shared bitmap fields and raises property notifications
 * for the bindings. Filter and crop changes push the whole parameter set back into FrameAverager
 * and refilter the current frame, and a snap serialises those settings with the frame into a
 * DataTable that a worker thread sends to the host.
 */
using System;

#region Using directives

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Threading;
using System.Data;
using System.Drawing.Imaging;
using System.IO;

using System.ServiceModel.Channels;
using System.ServiceModel;

using System.Windows.Media;


using System.Windows.Forms;

using PluginDescriptionModule;

using opencvewf;
using libavewfPlay;
using System.Windows.Controls;




#endregion

namespace FenreVik.ViewModel
{
	#region MainWindowViewModel

    /// <summary>
    /// View model behind the main window: it turns bound properties and commands into FrameAverager
    /// calls, and turns FrameAverager events back into bitmaps and change notifications on the UI
    /// thread.
    /// </summary>
    class MainWindowViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Set when any command-line argument is exactly ELVEMEX; read only by ELVEMEXStarted to
        /// show or collapse elements.
        /// </summary>
        private bool ELVEMEXStart = false;

        /// <summary>
        /// Created in EncodeVideo and null until the window has loaded, which is why every setter
        /// and command checks it before pushing parameters.
        /// </summary>
        private FrameAverager FrameAveragerClass;
        /// <summary>
        /// A Forms timer raises Tick on the UI thread's message loop. Tick is wired in
        /// WindowLoaded, and the interval is replaced with one derived from the frame rate once the
        /// video has opened.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Holds snapped frames that have not been sent yet, one row per snap. Code adds rows and
        /// sends the table while holding a lock on the table itself, and the table is emptied only
        /// after the host has accepted it.
        /// </summary>
        private DataTable _FrameTableShort;

        /// <summary>
        /// Latest frame bitmap delivered by FrameAverager. It is assigned only on the UI thread
        /// inside ThumbFrameUpdated and disposed before each request for a new frame. Null means no
        /// frame has arrived yet, and most commands return early in that case.
        /// </summary>
        private System.Drawing.Bitmap Thumb;
        /// <summary>
        /// timer_Tick sets this when it requests a frame, and the handler that delivers the
        /// filtered or averaged frame clears it. Ticks that arrive while a frame is still pending
        /// request nothing, so requests never pile up.
        /// </summary>
        private bool running = false;

        private int _Brightness = 0;
        private int _Contrast = 0;
        /// <summary>
        /// Gamma stored in hundredths: 100 means 1.0, which is how it is passed to
        /// FrameAveragerSetParameter and the snap description.
        /// </summary>
        private int _Gamma = 100;
        private int _Rotation = 0;
        /// <summary>
        /// The on/off filters are kept as 0 or 1 ints because FrameAveragerSetParameter takes them
        /// as ints; the bool properties convert.
        /// </summary>
        private int _DeInterlace = 0;
        private int _DeInterlaceReverse = 0;

        /// <summary>
        /// _Crop is 1 while a crop is applied. x, y, w and h hold the applied crop in snap-image
        /// pixels and go into every FrameAveragerSetParameter call.
        /// </summary>
        private int _Crop = 0;
        private int x = 0; private int y = 0; private int w = 0; private int h = 0;
        /// <summary>
        /// Crop captured when the last scan started. A snap records these values rather than the
        /// live crop, so the description matches the crop the averaged image was built from.
        /// </summary>
        private int log_x = 0; private int log_y = 0; private int log_w = 0; private int log_h = 0;

        /// <summary>
        /// CLAHE switch (0 or 1), density and size. They are passed together to
        /// FrameAveragerSetCLAHEParameter, separately from the other filter parameters.
        /// </summary>
        private int _isCLAHEActive = 0;
        private double _CLAHEDens = 20;
        private int _CLAHESize = 8;

        /// <summary>
        /// Captured in the constructor, which runs on the UI thread. Worker threads and
        /// FrameAverager callbacks use it to run their updates on that thread.
        /// </summary>
        Dispatcher _dispatcher;
        private Thread EncodeThread;
        private Thread ScanVideoThread;
        private Thread SaveVideoThread;
        private Thread SnapReturnThread;
        private Thread GoToMotionThread;

        /// <summary>
        /// Frame count requested by the last scan. The reset command sets it back to 0, and the
        /// snap description records it.
        /// </summary>
        private int AveragedFrames = 0;

        private System.Windows.WindowState _MainWindowState = System.Windows.WindowState.Normal;

        private Model.Register Reg = new Model.Register(); // Serial registration

        /// <summary>
        /// Glyph on the maximize button, swapped by ExecuteMaximizeCommand between the
        /// single-window and restore symbols.
        /// </summary>
        private string _MainWindoMaximizeBox = "☐";

        public bool CloseHandlerHandeled = false;

        private string _VideoFile = "";

        /// <summary>
        /// Size of the displayed image in view units. The CropRectangle setter divides the snap
        /// image width by this width to convert view coordinates to pixels.
        /// </summary>
        private Rect _FullSizeRectangle;
        private Rect _CropRectangle;
        /// <summary>
        /// _IsCrop is set by the view through IsCrop and decides whether a scan averages only the
        /// crop rectangle. log_IsCrop is the copy taken when the scan starts.
        /// </summary>
        private bool _IsCrop = false;
        private bool log_IsCrop = false;

        /// <summary>
        /// True while _SnapImage shows an averaged result rather than a single filtered frame. It
        /// chooses which bitmap a snap stores, and export is allowed only while it is true.
        /// </summary>
        private bool _IsFAThumb = false;

        private string _Rectangle = "";

        private int _ScanPosition = 0;
        /// <summary>
        /// Starts true and is cleared only when registration reports AlwaysRegistered. While true,
        /// every displayed frame gets a TRIAL watermark.
        /// </summary>
        private bool _trial = true;
        private int _SavePosition = 0;
        /// <summary>
        /// Range bounds in percent of the video, 0 to 100, passed to AverageThumb as the span to
        /// average over.
        /// </summary>
        private int _RangeEndPosition = 100;

        /// <summary>
        /// _SnapImage is the bitmap the view displays, watermarked in trial mode. _SnapPreviewImage
        /// is a clone of the last snapped frame. _AverageImage is the averaged result without any
        /// watermark.
        /// </summary>
        private System.Drawing.Bitmap _SnapImage = null;
        private System.Drawing.Bitmap _SnapPreviewImage = null;
        private System.Drawing.Bitmap _AverageImage = null;

        /// <summary>
        /// -1 means the argument was absent or not a number. A snap is sent to the host only when
        /// _VideoItemID is not -1.
        /// </summary>
        private int _VideoItemID = -1;
        private int _PositionID = -1;

        private bool _isSnapped = false;
        private bool _IsPlaying = false;
        private bool _ShowScanMotion = false;
        private int _VideoPosition = 0;
        private int _RangeBeginPosition = 0;
        /// <summary>
        /// Both values are milliseconds, taken from the last filtered-frame event and formatted by
        /// Duration and TimeStamp.
        /// </summary>
        private int _CurrentDuration = 0;
        private int _CurrentPosition = 0;


        /// <summary>
        /// Each argument is tested against every pattern, so one argument can match more than one
        /// of them. When several arguments are existing file paths, the last one becomes the video.
        /// Commands are built before the registration check so they exist on every return path.
        /// </summary>
        public MainWindowViewModel(string[] args)
		{
            if (args.Length > 0)
            {
               
                foreach (var arg in args)
                {
                    if (arg == "ELVEMEX")
                    {
                        ELVEMEXStart = true;
                    }
                    if (System.IO.File.Exists(arg))
                    {
                        _VideoFile = arg;
                    }

                    // The length test guards the Substring call. For example, "FILEID=42" yields
                    // "42" and so 42. "FILEID=" alone has length 7 and is skipped, and "FILEID=x"
                    // makes Convert throw, which the empty catch swallows, leaving -1.
                    if (arg.Length > 7)
                        if (arg.Substring(0, 7) == "FILEID=")
                        {
                            string strVideoFileItemId = arg.Substring(7, arg.Length - 7);

                            try
                            {
                                _VideoItemID = Convert.ToInt32(strVideoFileItemId);
                            }
                            catch
                            { }                        
                        };

                    // Same parsing as FILEID, with the 11-character prefix: "POSITIONID=3" sets
                    // _PositionID to 3.
                    if (arg.Length > 11)
                        if (arg.Substring(0, 11) == "POSITIONID=")
                        {
                            string strVideoFilePositionId = arg.Substring(11, arg.Length - 11);

                            try
                            {
                                _PositionID = Convert.ToInt32(strVideoFilePositionId);
                            }
                            catch
                            { }
                        }
                }
            }

            // Must be captured here because the constructor runs on the UI thread; calling
            // CurrentDispatcher on a worker thread would return that thread's dispatcher instead.
            _dispatcher = Dispatcher.CurrentDispatcher;

			this.MinimizeCommand = new RelayCommand(
                param => this.ExecuteMinimizeCommand());

            this.MaximizeCommand = new RelayCommand(
                param => this.ExecuteMaximizeCommand());

            // Closing through the view model's close request stops playback and releases
            // FrameAverager, the same as closing the window.
            this.RequestClose += this.ExecuteCloseCommand;

            this.FrameOneCommand = new RelayCommand(
                param => this.ExecuteFrameOneCommand());

            this.FrameTenCommand = new RelayCommand(
                param => this.ExecuteFrameTenCommand());

            this.FrameSnapCommand = new RelayCommand(
               param => this.ExecuteFrameSnapCommand());

            this.PauseCommand = new RelayCommand(
                param => this.ExecutePauseCommand());

            this.PlayCommand = new RelayCommand(
                param => this.ExecutePlayCommand());

            this.ScanCommand = new RelayCommand(
                param => this.ExecuteScanCommand(0));

            this.Scan5Command = new RelayCommand(
                param => this.ExecuteScanCommand(5));

            this.Scan10Command = new RelayCommand(
                param => this.ExecuteScanCommand(10));

            this.Scan20Command = new RelayCommand(
                param => this.ExecuteScanCommand(20));
            
            this.Scan50Command = new RelayCommand(
                param => this.ExecuteScanCommand(50));

            this.Scan100Command = new RelayCommand(
                param => this.ExecuteScanCommand(100));

            this.Scan200Command = new RelayCommand(
                param => this.ExecuteScanCommand(200));

            this.ResetCommand = new RelayCommand(
                param => this.ExecuteResetCommand());

            this.CropCommand = new RelayCommand(
                param => this.ExecuteCropCommand());

            this.FullSizeCommand = new RelayCommand(
                param => this.ExecuteFullSizeCommand());

            this.ExportFrameCommand = new RelayCommand(
               param => this.ExecuteExportFrameCommand());

            // Check for trial or valid registration--------------

            if (Reg.AlwaysRegistered())
            {
                // A permanent registration disables the watermark and returns before the trial
                // check.
                _trial = false;
                return;
            };

            // Without permanent registration, a valid trial lets the window open with _trial still
            // true, so frames are watermarked; otherwise the WPF application is shut down.
            if (Reg.CheckTrial())
                return;
            else
            {
                System.Windows.Application.Current.Shutdown();
            };
          
        }

        #region Properties

		#region MainWindowState

        /// <summary>
        /// The setter raises no change notification; ExecuteMinimizeCommand and
        /// ExecuteMaximizeCommand raise it themselves after assigning.
        /// </summary>
        public System.Windows.WindowState MainWindowState
        {
            get { return _MainWindowState; }
            set { _MainWindowState = value; }
        }

		#endregion Window

        #region MainWindoMaximizeBox

        public string MainWindoMaximizeBox
        {
            get { return _MainWindoMaximizeBox; }
            set { _MainWindoMaximizeBox = value; }
        }

        #endregion MainWindoMaximizeBox

        #region ELVEMEXTitle

        public string ELVEMEXTitle
        {
            get
            {
                return "FrameAveraging Plugin" + " - " + "Forensic Video Report";
            }
        }

        #endregion ELVEMEXTitle

        #region SnapFrame Properties

        /// <summary>
        /// Each read encodes _SnapImage as JPEG into memory and decodes that into a new
        /// BitmapImage, so the view receives a frozen-style copy rather than the GDI+ bitmap. With
        /// no image, it returns an empty BitmapImage.
        /// </summary>
        public BitmapImage SnapImage
        {
            get
            {
                BitmapImage bmp = new BitmapImage();

                using (var ms = new MemoryStream())
                {
                    if (_SnapImage == null)
                        return bmp;
                    _SnapImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;
                    bmp.BeginInit();
                    bmp.StreamSource = ms;
                    // OnLoad makes EndInit read the whole stream at once, so the MemoryStream can
                    // be disposed at the end of the using block without breaking the image.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }
                
                return bmp;

            }
        }

        /// <summary>
        /// Same JPEG round trip as SnapImage, for the clone taken at the last snap.
        /// </summary>
        public BitmapImage SnapPreviewImage
        {
            get
            {
                BitmapImage bmp = new BitmapImage();

                using (var ms = new MemoryStream())
                {
                    if (_SnapPreviewImage == null)
                        return bmp;
                    _SnapPreviewImage.Save(ms, ImageFormat.Jpeg);
                    ms.Position = 0;
                    bmp.BeginInit();
                    bmp.StreamSource = ms;
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }

                return bmp;

            }
        }

        /// <summary>
        /// IsPlaying and IsPaused are exact opposites, so exactly one of the play and pause
        /// controls is visible at a time.
        /// </summary>
        public Visibility IsPlaying
        {
            get
            {
                if (_IsPlaying)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility IsPaused
        {
            get
            {
                if (!_IsPlaying)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility IsTrial
        {
            get
            {
                if (!_trial)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        public Visibility ELVEMEXStarted
        {
            get
            {
                if (ELVEMEXStart)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }


        #endregion SnapFrame Properties

        #region Video Position

        /// <summary>
        /// Playback progress in percent, 0 to 100, computed in ThumbFrameUpdated from the Progress
        /// and ProgressMax values of each frame event.
        /// </summary>
        public int VideoPosition
        {
            get { return _VideoPosition; }
            set { _VideoPosition = value; OnPropertyChanged("VideoPosition"); }
        }

        public int RangeBeginPosition
        {
            get { return _RangeBeginPosition; }
            set { _RangeBeginPosition = value; OnPropertyChanged("RangeBeginPosition"); }
        }

        public int RangeEndPosition
        {
            get { return _RangeEndPosition; }
            set { _RangeEndPosition = value; OnPropertyChanged("RangeEndPosition"); }
        }




        public int ScanPosition
        {
            get { return _ScanPosition; }
            set { _ScanPosition = value; OnPropertyChanged("ScanPosition"); }
        }

        public int SavePosition
        {
            get { return _SavePosition; }
            set { _SavePosition = value; OnPropertyChanged("SavePosition"); }
        }

        /// <summary>
        /// String set only through this setter; the setter raises a change notification.
        /// </summary>
        public string Rectangle
        {
            get { return _Rectangle; }
            set { _Rectangle = value; OnPropertyChanged("Rectangle"); }
        }

        /// <summary>
        /// The milliseconds are added to DateTime's zero value and formatted as hours, minutes and
        /// seconds: for example, 3723000 ms shows as 01:02:03. HH is the hour within the day, so 25
        /// hours shows as 01.
        /// </summary>
        public string Duration
        {
            get
            {
                DateTime date = new DateTime();
                date = date.AddMilliseconds((long)_CurrentDuration);

                return string.Format("{0:HH:mm:ss}", date);
            }
        }

        /// <summary>
        /// Same formatting for the current playback position. The snap command also stores this
        /// string in the timestamp column.
        /// </summary>
        public string TimeStamp
        {
            get
            {
                DateTime date = new DateTime();
                date = date.AddMilliseconds((long)_CurrentPosition);

                return string.Format("{0:HH:mm:ss}", date);

            }
        }

		#endregion Video Position

        #region Filters Properties

        /// <summary>
        /// All filter setters follow one pattern: store the value, push the whole parameter set
        /// (FrameAveragerSetParameter takes every value at once), then refilter the current frame
        /// if there is one. Errors show a message box instead of reaching the binding.
        /// </summary>
        public int Brightness
        {
            get { return _Brightness; }
            set
            {
                try
                {
                    _Brightness = value;
                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    };
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("Brightness:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public int Contrast
        {
            get { return _Contrast; }
            set
            {
                try
                {
                    _Contrast = value;
                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    };
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("Contrast:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The view works with a real gamma; storage is hundredths. Setting 1.25 stores 125 and
        /// reads back as 1.25. The int cast truncates toward zero, so 0.999 becomes 99.
        /// </summary>
        public double Gamma
        {
            get { return (double)_Gamma / 100; }
            set
            {
                try
                {
                    _Gamma = (int)((double)value * (double)100);

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();
                    }

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("Gamma:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// ExecuteFullSizeCommand runs first, so the crop is cleared and x, y, w and h are reset to
        /// the full snap image before the new rotation is pushed.
        /// </summary>
        public int Rotation
        {
            get { return _Rotation; }
            set
            {
                try
                {
                    _Rotation = value;
                    
                    if (FrameAveragerClass != null)
                    {
                        ExecuteFullSizeCommand();
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    };
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("Rotation:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Only the stored value 1 reads as true; the setter only ever writes 0 or 1.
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
                    if (value)
                        _DeInterlace = 1;
                    else
                        _DeInterlace = 0;

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("DeInterlace:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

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
                    if (value)
                        _DeInterlaceReverse = 1;
                    else
                        _DeInterlaceReverse = 0;

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("DeInterlaceReverse:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// CLAHE changes go through FrameAveragerSetCLAHEParameter with just the three CLAHE
        /// values; the other filter parameters are left as they were last pushed.
        /// </summary>
        public bool isCLAHEActive
        {
            get
            {
                if (_isCLAHEActive == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                try
                {
                    if (value)
                        _isCLAHEActive = 1;
                    else
                        _isCLAHEActive = 0;

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetCLAHEParameter(_isCLAHEActive, _CLAHEDens, _CLAHESize);

                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();

                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("isCLAHEActive:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public double CLAHEDens
        {
            get { return (double)_CLAHEDens; }
            set
            {
                try
                {
                    _CLAHEDens = value;

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetCLAHEParameter(_isCLAHEActive, _CLAHEDens, _CLAHESize);

                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();
                    }

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("CLAHEDens:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The setter stores any int as given; the value reaches FrameAverager unchanged.
        /// </summary>
        public int CLAHESize
        {
            get { return (int)_CLAHESize; }
            set
            {
                try
                {
                    _CLAHESize = value;

                    if (FrameAveragerClass != null)
                    {
                        FrameAveragerClass.FrameAveragerSetCLAHEParameter(_isCLAHEActive, _CLAHEDens, _CLAHESize);

                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("CLAHEDens:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        #endregion Filters Properties

        #region Crop Properties

        /// <summary>
        /// Set by the view with the displayed image bounds; the CropRectangle setter reads it as
        /// the reference for scaling.
        /// </summary>
        public Rect FullSizeRectangle
        {
            get { return _FullSizeRectangle; }
            set { _FullSizeRectangle = value; OnPropertyChanged("FullSizeRectangle"); }
        }

        /// <summary>
        /// Follows _Crop, which ExecuteCropCommand sets and ExecuteFullSizeCommand clears; both
        /// raise this notification after changing it.
        /// </summary>
        public Visibility IsCropped
        {
            get
            {
                if (_Crop == 1)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Collapsed;
            }
        }

        public bool IsCroppedOff //Needed because datamodel connection takes a moment, and the button test messes up the datamodel.
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Plain flag with no notification; it is read only when a scan starts.
        /// </summary>
        public bool IsCrop
        {
            get { return _IsCrop; }
            set { _IsCrop = value; }
        }

        /// <summary>
        /// The setter converts a rectangle drawn in view units into snap-image pixels, clamped to
        /// the image's right and bottom edges. The getter returns the converted pixel rectangle,
        /// which the crop and scan commands use directly.
        /// </summary>
        public Rect CropRectangle
        {
            get
            {
                return _CropRectangle;
            }
            set
            {
                try
                {
                    // A rectangle with infinite width (for example, Rect.Empty) is ignored, and
                    // the previous crop rectangle stays in place.
                    if (!(Double.IsInfinity(value.Width)))
                    {
                        Size _size = new Size(_SnapImage.Width, _SnapImage.Height);

                        Size _sizeFull = new Size((int)FullSizeRectangle.Width, (int)FullSizeRectangle.Height);

                        double zoomAmt = 0;

                        // The scale comes from the widths alone and is used for both axes, so the
                        // displayed image is expected to keep the snap image's aspect ratio.
                        zoomAmt = _size.Width / _sizeFull.Width;

                        Double _desired_w = value.Width * zoomAmt;

                        // Example: image 1920 wide shown 960 wide gives a zoom of 2. With X=800
                        // and Width=200 the result is X=1600 and width 400; 1600+400 exceeds 1920,
                        // so the width is cut to 320.
                        if (((value.X * zoomAmt) + _desired_w) > _size.Width)
                            _desired_w = _size.Width - (value.X * zoomAmt);

                        Double _desired_h = value.Height * zoomAmt;

                        if (((value.Y * zoomAmt) + _desired_h) > _size.Height)
                            _desired_h = _size.Height - (value.Y * zoomAmt);

                        _CropRectangle = new Rect((value.X * zoomAmt), (value.Y * zoomAmt), _desired_w, _desired_h);
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(string.Format("CropRectangle:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        #endregion Crop Properties

        #region Warning Properties

        /// <summary>
        /// Set true after each successful snap. Its notification lets the view show that a frame
        /// was captured.
        /// </summary>
        public bool isSnapped
        {
            get { return _isSnapped; }
            set { _isSnapped = value; OnPropertyChanged("isSnapped"); }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the scan indicator's layout space when it is not
        /// shown. _ShowScanMotion also blocks new scans and resets while true.
        /// </summary>
        public Visibility ShowScanMotion
        {
            get
            {
                if (_ShowScanMotion == true)
                    return System.Windows.Visibility.Visible;
                else
                    return System.Windows.Visibility.Hidden;
            }
        }

        #endregion Warning Properties

        #endregion Properties

        #region MainWindow Events

        /// <summary>
        /// Starts opening the video on a worker thread, then defines the column layout of the snap
        /// table that is sent to the host: the display timestamp, the JPEG bytes, the position in
        /// whole seconds, and the serialised plugin description.
        /// </summary>
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (_VideoFile == "")
                this.CloseCommand.Execute(null);
            
            EncodeVideo();

            _FrameTableShort = new DataTable("framerecord");

            _FrameTableShort.Columns.Add(new DataColumn("timestamp", Type.GetType("System.String")));
            _FrameTableShort.Columns.Add(new DataColumn("frame", Type.GetType("System.Byte[]")));
            _FrameTableShort.Columns.Add(new DataColumn("timeposition", Type.GetType("System.Double")));
            _FrameTableShort.Columns.Add(new DataColumn("plugindescription", Type.GetType("System.String")));

            timer.Tick += new System.EventHandler(this.timer_Tick);
            // Starting value only; EncodeThreadFunction replaces it with 1000 divided by the
            // video's frame rate once the file has opened.
            timer.Interval = 40; // At time of coding, Active Director 23.98fps were in use. So threoretically fps(41.708416333805636102723104251812). 

        }

        /// <summary>
        /// Stops the timer and releases FrameAverager before the window goes away, so no tick or
        /// frame request reaches a released object.
        /// </summary>
        public void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ExecuteStopCommand();
            Thread.Sleep(250); // Give working threads a chance to finish.
        }

        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.CloseCommand.Execute(null);
        }

        public void WindowMaximizeDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ExecuteMaximizeCommand();
            
        }

        /// <summary>
        /// Seeks to the clicked point on the progress bar. Clicks before the first frame has
        /// arrived are ignored. The position is passed to GetThumb in percent, the same scale
        /// VideoPosition uses.
        /// </summary>
        public void VideoPositionClicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Thumb == null) return;
                // if ctrl clicked go to start of video instead of clicked position.

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (FrameAveragerClass != null)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        FrameAveragerClass.GetThumb(0);
                    };

                }
                else
                {
                    // The X coordinate is truncated to an int and then divided as integers: a
                    // click at X=150 on a 600-wide bar gives 150*100/600 = 25, and a click at X=5
                    // on that bar gives 0.
                    int _VideoPosition = (int)e.GetPosition(sender as System.Windows.Controls.ProgressBar).X * 100 / (int)(sender as System.Windows.Controls.ProgressBar).ActualWidth;

                    if (FrameAveragerClass != null)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        FrameAveragerClass.GetThumb(_VideoPosition);
                    };
                }
            }
            catch (Exception except)
            {
                System.Windows.MessageBox.Show(string.Format("VideoPositionClicked:\r\nMessage: {0}\r\n InnerException: {1}", except.Message, except.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        #endregion MainWindow Events

        #region Title Window Events

        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }
 
        #endregion Title Window Events

        #region Nextframe Events

        public ICommand FrameOneCommand { get; private set; }
        public ICommand FrameTenCommand { get; private set; }

        #endregion Nextframe Events

        #region SnapFrame Events

        public ICommand FrameSnapCommand { get; private set; }

        #endregion SnapFrame Events

        #region Control Events

        public ICommand PauseCommand { get; private set; }
        public ICommand PlayCommand { get; private set; }
        #endregion Control Events
        #region Motion Events

        public ICommand ScanCommand { get; private set; }
        public ICommand Scan5Command { get; private set; }
        public ICommand Scan10Command { get; private set; }
        public ICommand Scan20Command { get; private set; }
        public ICommand Scan50Command { get; private set; }
        public ICommand Scan100Command { get; private set; }
        public ICommand Scan200Command { get; private set; }

        public ICommand ResetCommand { get; private set; }

        #endregion Motion Events

        #region Crop Events

        public ICommand CropCommand { get; private set; }
        public ICommand FullSizeCommand { get; private set; }
        public ICommand ExportFrameCommand { get; private set; }

        #endregion Crop Events

        #region CommandFunctions

        #region Title Bar Functions

        /// <summary>
        /// The assignment alone does not notify, so the notification is raised explicitly to update
        /// the bound window state.
        /// </summary>
        public void ExecuteMinimizeCommand()
        {
            this.MainWindowState = System.Windows.WindowState.Minimized;
            this.OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// Toggles between Normal and Maximized and swaps the button glyph to match. From Minimized
        /// neither branch runs, but both notifications are still raised.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            if (this.MainWindowState == WindowState.Normal)
            {
                this.MainWindowState = WindowState.Maximized;
                _MainWindoMaximizeBox = "❐";
            }
            else if (this.MainWindowState == WindowState.Maximized)
            {
                this.MainWindowState = WindowState.Normal;
                _MainWindoMaximizeBox = "☐"; 
            }
  
            this.OnPropertyChanged("MainWindowState");
            this.OnPropertyChanged("MainWindoMaximizeBox");
        }

        #endregion Title Bar Functions

        #region Encode Functions


        /// <summary>
        /// The ThumbFrameUpdated handler is attached before the thread starts, so the first
        /// thumbnail requested by the thread cannot be raised with no listener.
        /// </summary>
        private void EncodeVideo()
        {
            
            this.EncodeThread = new Thread(() => this.EncodeThreadFunction(this._VideoFile, this._Brightness, this._Contrast, this._Gamma, this._Rotation, this._DeInterlace));
            this.EncodeThread.Name = "EncodeThread";

            FrameAveragerClass = new FrameAverager();

            FrameAveragerClass.ThumbFrameUpdated += new System.EventHandler(this.ThumbFrameUpdated);

            this.EncodeThread.Start();

        }

        /// <summary>
        /// Order matters: parameters are set before the file is opened, the first frame is
        /// requested at position 0, and only then is the frame rate known. The method parameters
        /// are not read; the body uses the current fields.
        /// </summary>
        private void EncodeThreadFunction(string VideoFileName, int Brightness, int Contrast, int Gamma, int Rotation, int DeInterlace)
        {
            try
            {
                FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);

                FrameAveragerClass.FrameAveragerInit(VideoFileName, 0);
                FrameAveragerClass.GetThumb(0);

                // The Forms timer belongs to the UI thread, so its interval is changed through the
                // dispatcher. For example, a 25 fps video gives 1000/25 = 40 ms per tick.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    timer.Interval = 1000 / FrameAveragerClass.GetFPS();

                }));
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("EncodeThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }


        #endregion Encode Functions

        /// <summary>
        /// The timer is disabled before Release, so a tick on the UI thread cannot ask a released
        /// FrameAverager for another frame.
        /// </summary>
        private void ExecuteStopCommand()
        {
            try
            {
                timer.Enabled = false;
                if (FrameAveragerClass != null)
                {
                    FrameAveragerClass.Release();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteStopCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Attached to RequestClose in the constructor; it runs the same stop-and-wait sequence as
        /// WindowClosing.
        /// </summary>
        private void ExecuteCloseCommand(object sender, EventArgs e)
        {
            ExecuteStopCommand();

            Thread.Sleep(250); // Give working threads a chance to finish.
        }

        #region Frame Functions

        /// <summary>
        /// Ignored before the first frame. Stopping the timer halts frame requests, and the two
        /// visibility notifications swap the pause and play controls.
        /// </summary>
        private void ExecutePauseCommand()
        {

            if (Thumb == null) return;

            timer.Stop();

            _IsPlaying = false;
            this.OnPropertyChanged("IsPlaying");
            this.OnPropertyChanged("IsPaused");

        }

        /// <summary>
        /// Ignored before the first frame. The timer then calls timer_Tick, and each tick requests
        /// one frame unless one is still pending.
        /// </summary>
        private void ExecutePlayCommand()
        {

            if (Thumb == null) return;

            timer.Start();

            _IsPlaying = true;
            this.OnPropertyChanged("IsPlaying");
            this.OnPropertyChanged("IsPaused");

        }

        /// <summary>
        /// Steps a single frame. The current bitmap is disposed before NextThumb, and the
        /// replacement arrives later through ThumbFrameUpdated.
        /// </summary>
        private void ExecuteFrameOneCommand()
        {

            try
            {
                if (FrameAveragerClass != null)
                {
                    if (Thumb != null)
                    Thumb.Dispose();
                    FrameAveragerClass.NextThumb();
                }


            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameOneCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Calls NextThumb ten times in a row on the UI thread to step ten frames.
        /// </summary>
        private void ExecuteFrameTenCommand()
        {

            try
            {
                if (FrameAveragerClass != null)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        if (Thumb != null)
                            Thumb.Dispose();
                        FrameAveragerClass.NextThumb();
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameTenCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Records the current view as a row in the snap table: the frame image, its timestamp and
        /// position, and a serialised description of every filter, crop and averaging setting that
        /// produced it. A worker thread then sends the table to the host. Ignored before the first
        /// frame.
        /// </summary>
        private void ExecuteFrameSnapCommand()
        {
            try
            {
                if (Thumb == null)
                    return;

                PluginDetails _PluginDetails = new PluginDetails();

                _PluginDetails._PluginTypeEnumerator = PluginDetails.PluginType.FAPlugin;

                FrameaveragingPlugin _FrameaveragingPlugin = new FrameaveragingPlugin();

                _FrameaveragingPlugin.Brightness = _Brightness;
                _FrameaveragingPlugin.Contrast = _Contrast;
                _FrameaveragingPlugin.Gamma = _Gamma;
                _FrameaveragingPlugin.Rotation = _Rotation;

                _FrameaveragingPlugin.x = x;
                _FrameaveragingPlugin.y = y;
                _FrameaveragingPlugin.w = w;
                _FrameaveragingPlugin.h = h;

                // The crop logged is the one captured when the last scan started (zeros if that
                // scan was uncropped). The live crop values assigned just above are replaced in
                // both branches.
                if (log_IsCrop)
                {
                    _FrameaveragingPlugin.x = log_x;
                    _FrameaveragingPlugin.y = log_y;
                    _FrameaveragingPlugin.w = log_w;
                    _FrameaveragingPlugin.h = log_h;
                }
                else
                {
                    _FrameaveragingPlugin.x = 0;
                    _FrameaveragingPlugin.y = 0;
                    _FrameaveragingPlugin.w = 0;
                    _FrameaveragingPlugin.h = 0;
                }

                _FrameaveragingPlugin.isCLAHEActive = _isCLAHEActive;
                _FrameaveragingPlugin.CLAHEDens = _CLAHEDens;
                _FrameaveragingPlugin.CLAHESize = _CLAHESize;

                // isAveraged is 1 when the displayed image is an averaging result and 0 for a
                // single frame; it matches which bitmap is saved below.
                if (_IsFAThumb == false)
                {
                    _FrameaveragingPlugin.isAveraged = 0;
                }
                else
                {
                    _FrameaveragingPlugin.isAveraged = 1;
                }

                _FrameaveragingPlugin.AveragedFrames = AveragedFrames;

                _PluginDetails._FrameaveragingPlugin = _FrameaveragingPlugin;

                string _PluginDescription = PluginDetails.Serialize(_PluginDetails);

                
                // Adding under the table's lock keeps the sending thread from transmitting or
                // clearing the table while a row is half built.
                lock (_FrameTableShort)
                {
                DataRow frameRow = _FrameTableShort.NewRow();
     
                frameRow["timestamp"] = TimeStamp;

                frameRow["plugindescription"] = _PluginDescription;

                // Integer division turns milliseconds into whole seconds before storing them in
                // the double column: 12345 ms becomes 12.
                frameRow["timeposition"] = _CurrentPosition / 1000;

                MemoryStream ms = new MemoryStream();

                // A single frame saves the filtered Thumb. An averaged result saves _AverageImage,
                // which has no watermark, unlike the displayed _SnapImage.
                if (_IsFAThumb == false)
                {
                    Thumb.Save(ms, ImageFormat.Jpeg);
                }
                else
                {
                    _AverageImage.Save(ms, ImageFormat.Jpeg);
                }

                frameRow["frame"] = ms.GetBuffer();

                _FrameTableShort.Rows.Add(frameRow);
                }

                // Sending happens on its own thread so the pipe call does not block the UI. The
                // whole shared table is passed, including rows left over from earlier failed
                // sends.
                SnapReturnThread = new Thread(() => this.SnapReturnThreadFunction(_FrameTableShort));
                SnapReturnThread.Name = "SnapReturnThread";
                SnapReturnThread.Start();

                // The preview is a clone, so it stays valid after Thumb is disposed on the next
                // frame step.
                _SnapPreviewImage = (System.Drawing.Bitmap)Thumb.Clone();
                this.OnPropertyChanged("SnapPreviewImage");
                isSnapped = true;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFrameSnapCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends the pending snap rows to the host's play service along with the item and position
        /// identifiers. Nothing is sent when the table is empty or no FILEID argument was given.
        /// Errors creating the channel are swallowed by the inner catch, so only failures outside
        /// it reach the message box.
        /// </summary>
        private void SnapReturnThreadFunction(DataTable _FrameTableReturn)
        {
            try
            {

                if ((_FrameTableReturn.Rows.Count > 0) && (_VideoItemID != -1))
                {
                    try
                    {
                  
                        string applicationName = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";
                        NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                        // Both limits are set just below int.MaxValue so that a table full of JPEG
                        // frames fits in one message.
                        netNamedPipeBinding.MaxBufferSize = 2147483646;
                        netNamedPipeBinding.MaxReceivedMessageSize = 2147483646L;
                        EndpointAddress address = new EndpointAddress(applicationName);
                      
                        EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService simpleService = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService>.CreateChannel(netNamedPipeBinding, address);
                        using (simpleService as IDisposable)
                        {
                            try
                            {
                                lock (_FrameTableReturn)
                                {
                                    simpleService.ManualDataTable(_VideoItemID, _PositionID, _FrameTableReturn);

                                    // The table is cleared under the same lock that guards adding
                                    // rows, and only after the host accepted it, so rows from a
                                    // failed send are sent again with the next snapshot.
                                    _FrameTableShort.Clear();
                                }
                            }
                            catch
                            {
                                // On a failed call the method leaves without clearing, so the rows
                                // stay queued for the next snap.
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
                System.Windows.MessageBox.Show(string.Format("SnapReturnThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion Frame Functions

        #region Motion Functions

        /// <summary>
        /// Frames is the count passed to AverageThumb; the plain scan command passes 0. The guard
        /// ignores the command while a scan is already running.
        /// </summary>
        private void ExecuteScanCommand(int Frames)
        {

            if (_ShowScanMotion) return;

            ScanVideo(Frames);

        }

        /// <summary>
        /// Leaves averaged mode: clears the averaging state and logged crop, then refilters the
        /// current frame. That refilter arrives through ThumbFrameUpdated, which shows the single
        /// frame again. Ignored while a scan runs.
        /// </summary>
        private void ExecuteResetCommand()
        {
            if (_ShowScanMotion) return;
            _IsFAThumb = false;
            AveragedFrames = 0;
            log_IsCrop = false;
            if (Thumb != null)
                FrameAveragerClass.FilterThumb();
        }


        /// <summary>
        /// The flag is raised on the UI thread before the thread starts, so a second click cannot
        /// start a parallel scan. The crop is captured now so a later snap describes the crop this
        /// scan used, even if the user changes the crop afterwards.
        /// </summary>
        private void ScanVideo(int Frames)
        {
            try
            {
                this.ScanVideoThread = new Thread(() => this.ScanVideoThreadFunction(Frames));
                this.ScanVideoThread.Name = "ScanVideoThread";

                _ShowScanMotion = true;
                this.OnPropertyChanged("ShowScanMotion");
 
                AveragedFrames = Frames;

                

                log_x = (int)_CropRectangle.X;
                log_y = (int)_CropRectangle.Y;
                log_w = (int)_CropRectangle.Width;
                log_h = (int)_CropRectangle.Height;
                log_IsCrop = _IsCrop;

                this.ScanVideoThread.Start();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ScanVideo:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Listens for averaging results only for the length of one AverageThumb call. The finally
        /// block detaches the handler and clears the progress indicator and scan flag, even if
        /// averaging throws, so the scan commands become usable again.
        /// </summary>
        private void ScanVideoThreadFunction(int Frames)
        {
            try
            {
                FrameAveragerClass.AverageFrameUpdated += this.AverageFrameUpdated;

                try
                {

                // Reads the live _IsCrop and _CropRectangle rather than the values logged at
                // start; they agree unless the crop changes between the click and this thread
                // running.
                if (_IsCrop)
                {
                    FrameAveragerClass.AverageThumb(Frames, this._RangeBeginPosition, this._RangeEndPosition, (int)_CropRectangle.X, (int)_CropRectangle.Y, (int)_CropRectangle.Width, (int)_CropRectangle.Height);

                }
                else
                {
                    FrameAveragerClass.AverageThumb(Frames, this._RangeBeginPosition, this._RangeEndPosition,  0, 0, 0, 0);
                };

                }
                finally
                {
                FrameAveragerClass.AverageFrameUpdated -= this.AverageFrameUpdated;

                // Invoke waits until the UI thread has applied the reset, so the scan flag is
                // clear by the time this thread ends.
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
               {
                   _ScanPosition = 0;
                   this.OnPropertyChanged("ScanPosition");

                   _ShowScanMotion = false;
                   this.OnPropertyChanged("ShowScanMotion");

               }));
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ScanVideoThreadFunction:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        #endregion Motion Functions

        #region Snap Image Functions

        /// <summary>
        /// Saves the displayed image as JPEG to a user-chosen file. Only allowed while an averaged
        /// result is shown. The saved bitmap is _SnapImage, so in trial mode it carries the
        /// watermark.
        /// </summary>
        private void ExecuteExportFrameCommand()
        {
            if (_IsFAThumb == false)
                return;

            SaveFileDialog sf = new SaveFileDialog();
            sf.Title = "Frame Export:";

            sf.Filter = FenreVik.Properties.Resources.SFDFilter;

            if (sf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _SnapImage.Save(sf.FileName, ImageFormat.Jpeg);
            }
        }

        #endregion Snap Image Functions

        #region Crop Functions

        /// <summary>
        /// Applies the current CropRectangle only when both its width and height are positive. The
        /// pixel values are truncated to ints and pushed to FrameAverager with _Crop set to 1.
        /// </summary>
        private void ExecuteCropCommand()
        {
            try
            {
                if (CropRectangle.Width > 0)
                {
                    if (CropRectangle.Height > 0)
                    {
                        _Crop = 1;
                        OnPropertyChanged("IsCroppedOff");
                        OnPropertyChanged("IsCropped");
                        x = (int)CropRectangle.X;
                        y = (int)CropRectangle.Y;
                        w = (int)CropRectangle.Width;
                        h = (int)CropRectangle.Height;
                        if (FrameAveragerClass != null)
                        {
                            FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                            if (Thumb != null)
                                FrameAveragerClass.FilterThumb();

                        };
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteCropCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes the crop: _Crop becomes 0 and the region becomes the whole snap image, from
        /// (0,0) to its width and height. IsCropped is raised after the parameters are pushed, so
        /// the view updates once the new state is in place.
        /// </summary>
        private void ExecuteFullSizeCommand()
        {
            try
            {
                OnPropertyChanged("IsCroppedOff");
                _Crop = 0;
                x = 0;
                y = 0;
                w = _SnapImage.Width;
                h = _SnapImage.Height;

                if (FrameAveragerClass != null)
                {
                    FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);
                    if (Thumb != null)
                        FrameAveragerClass.FilterThumb();
                };
                OnPropertyChanged("IsCropped");
                
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(string.Format("ExecuteFullSizeCommand:\r\nMessage: {0}\r\n InnerException: {1}", e.Message, e.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        #endregion Crop Functions

        #endregion CommandFunctions

        #region Threads

        /// <summary>
        /// Runs on the UI thread for each timer interval during playback. A new frame is requested
        /// only when none is pending, and the previous bitmap is released first.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (FrameAveragerClass != null)
                {
                    if (!running)
                    {
                        running = true;

                        if (Thumb != null)
                        Thumb.Dispose();
                        Thumb = null;
                        // Forces a collection right after disposing the frame so the released
                        // image memory is reclaimed before the next frame is allocated.
                        GC.Collect();
                        FrameAveragerClass.NextThumb();
                    }
                }
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(string.Format("timer_Tick:\r\nMessage: {0}\r\n InnerException: {1}", e1.Message, e1.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles two kinds of frame event from FrameAverager, told apart by Filter. Invoke is
        /// synchronous, so the raising thread waits until the UI thread has taken the bitmap.
        /// </summary>
        public void ThumbFrameUpdated(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler _ThumbFrameUpdated = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    // An unfiltered frame is stored and filtering is requested with the current
                    // parameters. Only an event with Filter true publishes a frame to the view and
                    // clears running.
                    if (_ThumbFrameUpdated.Filter == false)
                    {
                        Thumb = _ThumbFrameUpdated.ThumbFrame;

                        FrameAveragerClass.FrameAveragerSetParameter(_Brightness, _Contrast, _Gamma, _Rotation, _DeInterlace, _DeInterlaceReverse, _Crop, x, y, w, h);

                        if (Thumb != null)
                            FrameAveragerClass.FilterThumb();
                    }
                    else
                    {
                        Thumb = _ThumbFrameUpdated.ThumbFrame;

                        // A filtered frame replaces any averaged result on display, so _IsFAThumb
                        // goes back to false.
                        _SnapImage = Thumb;
                        _IsFAThumb = false;

                        if (_trial)
                        {
                            string culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

                            var fontsize = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("2") : float.Parse("1,7");

                            var watermarkfont = new System.Drawing.Font("Impact", fontsize);
                            var watermarking = System.Drawing.Color.White;

                            var watermarkposition = System.Drawing.ContentAlignment.MiddleCenter;
                            var watermarkpercent = 0.7f;

                            var watermarkseparator = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("1.0") : float.Parse("0,8");

                            // TextOverlay draws on a new bitmap, so _SnapImage gets the
                            // watermarked copy while Thumb keeps the clean frame that a snap
                            // saves.
                            _SnapImage = TextOverlay(_SnapImage, "TRIAL", watermarkfont, watermarking, true, true, watermarkposition, watermarkpercent);
                        }

                        // Integer percent of progress: 250 of 1000 gives 25.
                        _VideoPosition = _ThumbFrameUpdated.Progress * 100 / _ThumbFrameUpdated.ProgressMax;

                        _CurrentDuration = _ThumbFrameUpdated.duration;
                        _CurrentPosition = _ThumbFrameUpdated.currentposition;

                        this.OnPropertyChanged("VideoPosition");
                        this.OnPropertyChanged("Duration");
                        this.OnPropertyChanged("TimeStamp");
                        this.OnPropertyChanged("SnapImage");

                        // Processes pending messages so the view can repaint between frames before
                        // running is cleared and the next tick can request another.
                        System.Windows.Forms.Application.DoEvents();
                        GC.Collect();
                        running = false;
                    }
                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(string.Format("ThumbFrameUpdated:\r\nMessage: {0}\r\n InnerException: {1}", e1.Message, e1.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Receives intermediate and final averaging results during a scan. It updates the progress
        /// percentage, shows the result and marks the view as averaged.
        /// </summary>
        public void AverageFrameUpdated(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler _ProgressCheck = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                {
                    // Progress beyond the maximum is ignored, so the percentage never goes above
                    // 100. Example: 30 of 120 gives 25.
                    if (_ProgressCheck.ScanProgress <= _ProgressCheck.ScanProgressMax)
                        _ScanPosition = (_ProgressCheck.ScanProgress * 100) / _ProgressCheck.ScanProgressMax;

                    this.OnPropertyChanged("ScanPosition");

                    // _AverageImage and _SnapImage first refer to the same bitmap. In trial mode
                    // _SnapImage is then replaced with a watermarked copy, leaving _AverageImage
                    // clean for snaps.
                    _AverageImage = _ProgressCheck.ThumbFrame;
                    _SnapImage = _ProgressCheck.ThumbFrame;
                    _IsFAThumb = true;

                    if (_trial)
                    {
                        string culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

                        var fontsize = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("2") : float.Parse("1,7");

                        var watermarkfont = new System.Drawing.Font("Impact", fontsize);
                        var watermarking = System.Drawing.Color.White;

                        var watermarkposition = System.Drawing.ContentAlignment.MiddleCenter;
                        var watermarkpercent = 0.7f;

                        var watermarkseparator = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "en" ? float.Parse("1.0") : float.Parse("0,8");

                        _SnapImage = TextOverlay(_SnapImage, "TRIAL", watermarkfont, watermarking, true, true, watermarkposition, watermarkpercent);
                    }

                    this.OnPropertyChanged("SnapImage");
                    System.Windows.Forms.Application.DoEvents();
                    GC.Collect();

                    running = false;

                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(string.Format("AverageFrameUpdated:\r\nMessage: {0}\r\n InnerException: {1}", e1.Message, e1.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Progress-only handler: it converts ScanProgress to a percentage on the UI thread without
        /// touching any image. The value is capped the same way as in AverageFrameUpdated.
        /// </summary>
        public void ScanProgressState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler _ProgressCheck = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (_ProgressCheck.ScanProgress <= _ProgressCheck.ScanProgressMax)
                        _ScanPosition = (_ProgressCheck.ScanProgress * 100) / _ProgressCheck.ScanProgressMax;
                    this.OnPropertyChanged("ScanPosition");

                    System.Windows.Forms.Application.DoEvents();

                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(string.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", e1.Message, e1.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same percentage logic for save progress, feeding SavePosition.
        /// </summary>
        public void SaveProgressState(object sender, EventArgs e)
        {
            try
            {
                opencveventhandler _ProgressCheck = (opencveventhandler)sender;

                _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    if (_ProgressCheck.SaveProgress <= _ProgressCheck.SaveProgressMax)
                        _SavePosition = (_ProgressCheck.SaveProgress * 100) / _ProgressCheck.SaveProgressMax;
                    this.OnPropertyChanged("SavePosition");

                    System.Windows.Forms.Application.DoEvents();

                }));
            }
            catch (Exception e1)
            {
                System.Windows.MessageBox.Show(string.Format("ExportProgressState:\r\nMessage: {0}\r\n InnerException: {1}", e1.Message, e1.InnerException), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Threads

        #region Watermark

        /// <summary>
        /// Returns a new 24-bit bitmap: a copy of img with OverlayText drawn over it, sized so the
        /// text fills about PercentFill of the image area. The input image is neither changed nor
        /// disposed. With empty or null text, or a fill of zero or less, it returns a plain copy.
        /// </summary>
        public static System.Drawing.Bitmap TextOverlay(System.Drawing.Image img, string OverlayText, System.Drawing.Font OverlayFont, System.Drawing.Color OverlayColor, bool AddAlpha, bool AddShadow, System.Drawing.ContentAlignment Position, float PercentFill)
        {
            if ((OverlayText != null && OverlayText.Length > 0) && PercentFill > 0.0f)
            {
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);   //Image is always 24bpp
                System.Drawing.Graphics grpNew = System.Drawing.Graphics.FromImage(bmp);
                grpNew.DrawImage(img, 0, 0);


                int Alpha = 255;
                // 180 of 255 makes the text partly transparent; without AddAlpha it is opaque.
                if (AddAlpha) { Alpha = 180; }

                System.Drawing.SolidBrush ForeBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(Alpha, OverlayColor));
                System.Drawing.StringFormat drawFormatGeneric = System.Drawing.StringFormat.GenericTypographic;    // generates consistant results

                // Measured on one very wide line, so this is the text's unwrapped size at the
                // original font size.
                System.Drawing.SizeF MaxIdealSize = grpNew.MeasureString(OverlayText, OverlayFont, 100000, drawFormatGeneric); // ask for awfully wide --> arbitrary

                // Scales the font so the text area becomes PercentFill of the image area. Example:
                // for a 640x480 image, fill 0.7 and text measuring 40x10, the factor is
                // sqrt(307200*0.7/400), about 23.2, so a size-2 font becomes about 46.4.
                float ResizeFactorIdeal = (float)Math.Sqrt((double)(img.Width * img.Height) * (double)PercentFill / (MaxIdealSize.Width * MaxIdealSize.Height));

                System.Drawing.FontStyle drawToFontStyle = OverlayFont.Style;
                System.Drawing.Font drawToFont = new System.Drawing.Font(OverlayFont.FontFamily, OverlayFont.Size * ResizeFactorIdeal, drawToFontStyle);

                Console.WriteLine(String.Format("Starting Zoom: {0}, Font Size: {1}, Alpha: {2}", ResizeFactorIdeal, drawToFont.Size, Alpha));

                // Now we have something that is definitely bigger than our allowable area...we'll sort out now how much smaller
                int Cpg; int Ln;
                // The square root of the fill fraction is the share allowed on each axis: 0.7
                // gives about 0.837, so a 640-wide image allows text about 536 wide.
                float MaxAllowableArea = (float)Math.Sqrt((double)PercentFill);
                drawFormatGeneric.FormatFlags = System.Drawing.StringFormatFlags.NoClip;
                drawFormatGeneric.Trimming = System.Drawing.StringTrimming.Word;    // no characters need ever be lost
                // The layout box is 1.5 image heights tall so measurement is not cut off. The fit
                // test below limits height separately, to the image height times the axis share.
                System.Drawing.SizeF MaxAllowableSize = new System.Drawing.SizeF(img.Width * MaxAllowableArea, img.Height * 1.5f);

                Console.WriteLine(String.Format("Target size: {0}, {1}", MaxAllowableSize.Width, MaxAllowableSize.Height));

                MaxIdealSize = grpNew.MeasureString(OverlayText, drawToFont, MaxAllowableSize, drawFormatGeneric, out Cpg, out Ln); // Check ideal font size 

                // The shrink loop runs only when the first estimate does not fit within the width
                // or height limit.
                if (MaxIdealSize.Height > img.Height * MaxAllowableArea || MaxIdealSize.Width > MaxAllowableSize.Width)
                {
                    // Bigger than the area available - need to shrink
                    do
                    {
                        Console.WriteLine(String.Format("Reducing font size: area required = {0}, {1}", MaxIdealSize.Width, MaxIdealSize.Height));
                        // The new size is the current size divided by the larger overflow ratio,
                        // which fits the tighter axis. Sizes above 16 are rounded down. If
                        // rounding gives no reduction, one point is taken off so every pass
                        // shrinks, and the loop stops at size 1 or once the text fits.
                        ResizeFactorIdeal = Math.Max(MaxIdealSize.Height / (img.Height * MaxAllowableArea), MaxIdealSize.Width / MaxAllowableSize.Width);
                        ResizeFactorIdeal = drawToFont.Size / ResizeFactorIdeal;
                        if (ResizeFactorIdeal > 16) ResizeFactorIdeal = (float)Math.Floor(ResizeFactorIdeal);
                        if (ResizeFactorIdeal >= drawToFont.Size) ResizeFactorIdeal -= 1.0f;
                        drawToFont = new System.Drawing.Font(OverlayFont.FontFamily, ResizeFactorIdeal, drawToFontStyle);
                        MaxIdealSize = grpNew.MeasureString(OverlayText, drawToFont, MaxAllowableSize, drawFormatGeneric, out Cpg, out Ln);
                    } while(!(ResizeFactorIdeal <= 1.0f || (MaxIdealSize.Height <= img.Height * MaxAllowableArea && MaxIdealSize.Width <= MaxAllowableSize.Width)));
                }

                Console.WriteLine(String.Format("Final Font Size: {0}, area: {1}, {2}", drawToFont.Size, MaxIdealSize.Width, MaxIdealSize.Height));

                System.Drawing.RectangleF TextRectangle;

                // Simplest case of using newline symbols \n is not good, because this text calculator 
                // considers the full line length to be a fixed entity so the image will be badly centered.

                switch (Position)
                {
                    case System.Drawing.ContentAlignment.TopLeft:
                        TextRectangle = new System.Drawing.RectangleF(drawToFont.Size * 0.15f, drawToFont.Size * 0.1f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.TopCenter:
                        TextRectangle = new System.Drawing.RectangleF((bmp.Width - MaxIdealSize.Width) / 2.0f, drawToFont.Size * 0.1f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.TopRight:
                        TextRectangle = new System.Drawing.RectangleF(bmp.Width - MaxIdealSize.Width - (drawToFont.Size * 0.1f), drawToFont.Size * 0.1f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.MiddleLeft:
                        TextRectangle = new System.Drawing.RectangleF(drawToFont.Size * 0.15f, (bmp.Height - MaxIdealSize.Height) / 2.0f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.MiddleCenter:
                        // Centring uses the final measured text size, not the layout box, so the
                        // text sits in the middle of the image.
                        TextRectangle = new System.Drawing.RectangleF((bmp.Width - MaxIdealSize.Width) / 2.0f, (bmp.Height - MaxIdealSize.Height) / 2.0f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.MiddleRight:
                        TextRectangle = new System.Drawing.RectangleF(bmp.Width - MaxIdealSize.Width - (drawToFont.Size * 0.1f), (bmp.Height - MaxIdealSize.Height) / 2.0f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.BottomLeft:
                        TextRectangle = new System.Drawing.RectangleF(drawToFont.Size * 0.15f, bmp.Height - MaxIdealSize.Height - (drawToFont.Size * 0.1f), MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.BottomCenter:
                        TextRectangle = new System.Drawing.RectangleF((bmp.Width - MaxIdealSize.Width) / 2.0f, bmp.Height - MaxIdealSize.Height - (drawToFont.Size * 0.1f), MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    case System.Drawing.ContentAlignment.BottomRight:
                        TextRectangle = new System.Drawing.RectangleF(bmp.Width - MaxIdealSize.Width - (drawToFont.Size * 0.1f), bmp.Height - MaxIdealSize.Height - (drawToFont.Size * 0.1f), MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                    default:
                        TextRectangle = new System.Drawing.RectangleF((bmp.Width - MaxIdealSize.Width) / 2.0f, (bmp.Height - MaxIdealSize.Height) / 2.0f, MaxAllowableSize.Width, img.Height * MaxAllowableArea);
                        break;
                }

                grpNew.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                if (AddShadow)
                {
                    // The shadow uses half the text's alpha and is offset up and to the left by 5%
                    // of the font size, drawn before the main text so it appears behind it.
                    System.Drawing.SolidBrush ShadowBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb((int)(Alpha / 2.0), OverlayColor));
                    System.Drawing.RectangleF ShadowRectangle = new System.Drawing.RectangleF((TextRectangle.X - (drawToFont.Size * 0.05f)), (TextRectangle.Y - (drawToFont.Size * 0.05f)), TextRectangle.Width, TextRectangle.Height);
                    grpNew.DrawString(OverlayText, drawToFont, ShadowBrush, ShadowRectangle, drawFormatGeneric);
                }

                grpNew.DrawString(OverlayText, drawToFont, ForeBrush, TextRectangle, drawFormatGeneric);
                grpNew.Dispose();
                ForeBrush.Dispose();
                drawToFont.Dispose();

                // The caller owns the returned bitmap; the graphics object, main brush and scaled
                // font are disposed here.
                return bmp;

            }
            else
                return new System.Drawing.Bitmap(img);
        }


        #endregion Watermark


        #region Pipe Functions

        /// <summary>
        /// Sends one text message to the named-pipe service at a fixed local endpoint. It returns
        /// the service's reply, or false if the channel cannot be created or the call fails.
        /// </summary>
        public bool SendPipeRequestELVEMEX(string message)
        {
            try
            {
                string applicationName = "net.pipe://localhost/ELVEMEX/NetNamedPipeBindingHost";
                NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                EndpointAddress address = new EndpointAddress(applicationName);
                EWF.NetNamedPipeBinding.Interfaces.IEWFService simpleService = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFService>.CreateChannel(netNamedPipeBinding, address);
                using (simpleService as IDisposable)
                {
                    try
                    {
                        return simpleService.Message(message);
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
        /// Sends a table to the same play service the snap thread uses, with the given file id and
        /// the _PositionID parsed from the command line. It returns the service's result, or false
        /// on any failure.
        /// </summary>
        public bool SendPipeRequestELVEMEXData(int FileID, DataTable data)
        {
            try
            {
                string applicationName = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";
                NetNamedPipeBinding netNamedPipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                netNamedPipeBinding.MaxBufferSize = 2147483646;
                netNamedPipeBinding.MaxReceivedMessageSize = 2147483646L;
                EndpointAddress address = new EndpointAddress(applicationName);
                EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService simpleService = ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService>.CreateChannel(netNamedPipeBinding, address);
                using (simpleService as IDisposable)
                {
                    try
                    {
                        return simpleService.ManualDataTable(FileID, _PositionID, data);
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


        #endregion Pipe Functions



    }
	#endregion MainWindowViewModel


}
