/*
 * Plays one video file in a WPF window through a VideoPlayer and exposes its state, sizes and
 * commands as bindable properties. PlayerControlViewModel1 reads the start arguments and calls
 * PlayerControlViewModel2, which sizes the window to the video's aspect ratio, builds the commands
 * and the snapshot table, and starts playback. VideoPanelHandle has to be set before that call,
 * because the player is created with whatever handle the field holds then. The player reports back
 * through events: state and position changes refresh bound properties, and a ready snapshot is
 * copied on a worker thread and passed to the UI thread through the dispatcher captured at
 * start-up. Snapshots are either kept in an in-memory table or written as JPEG files. On close,
 * when started with the six- or seven-argument form, the table is sent over a named-pipe WCF
 * channel.
 */
using libavewf;
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Microsoft.Win32;
using System.Data;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;

namespace libavewfPlay
{
    /// <summary>
    /// Has two-step construction: the parameterless constructor serves XAML, and
    /// PlayerControlViewModel1 must run before any command property is used, since the commands are
    /// null until PlayerControlViewModel2 creates them.
    /// </summary>
    internal class PlayerControlViewModel : WorkspaceViewModel
    {
        private WindowState _MainWindowState;

        /// <summary>
        /// Glyph shown on the maximize button; ExecuteMaximizeCommand swaps it between the restore
        /// and maximize symbols.
        /// </summary>
        private string _MainWindoMaximizeBox = "☐";
        /// <summary>
        /// Source width divided by source height, fixed in PlayerControlViewModel2 and used by the
        /// Width and Height setters to fit the video.
        /// </summary>
        private float _aspectratio = 1;
        /// <summary>
        /// Window size (_width, _heigth) and the fitted video size inside it (_vwidth, _vheigth);
        /// all start at 1 until PlayerControlViewModel2 computes them.
        /// </summary>
        private int _width = 1;
        private int _heigth = 1;
        private int _vwidth = 1;
        private int _vheigth = 1;
        private long _duration;
        private VideoPlayer _VideoPlayer;
        private Visibility _PlayerVisibility;

        private bool _IsPlaying;
        private bool _IsPaused;
        private bool _IsPausedOrPlaying;
        private int _SelectedVideoItemID = -1;
        private string _SelectedVideoItemFullName = "";
        private string _SelectedVideoItemFileName = "";

        /// <summary>
        /// Position ID from the start arguments, or -1; it is sent back unchanged with the snapshot
        /// table on close.
        /// </summary>
        private int _PositionID = -1;
        private bool _IsEndOfFileReached = false;
        /// <summary>
        /// Fullscreen value read from the player when the end of the file is reached, and passed to
        /// the next VideoPlayer that ExecutePlayCommand creates.
        /// </summary>
        private int _fullscreen;
        /// <summary>
        /// Folder for saved snapshots; it defaults to My Pictures and is replaced by the registry
        /// value only when SinglePlayer is false.
        /// </summary>
        private string _snapdir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        /// <summary>
        /// One-shot flag set by ExecuteFrameSnapSave; the next snapshot event clears it and writes
        /// the frame to disk instead of storing it in the table.
        /// </summary>
        private bool _SnapSave = false;
        private System.Drawing.Image _SnapImage;
        private bool _isSnapped = false;
        /// <summary>
        /// Snapshots taken with FrameSnap, one row each, holding timestamp text, JPEG bytes and
        /// position; ExecuteCloseCommand sends it over the pipe.
        /// </summary>
        private System.Data.DataTable _FrameTableShort;
        private int _VideoPlayerPosition;
        private bool _NextVideo = false;
        /// <summary>
        /// Height of the top border; BackButtonPressed toggles it between 60 and 0.
        /// </summary>
        private int _TopBorderHeight = 60;
        private IntPtr _VideoPanelHandle;

        /// <summary>
        /// UI dispatcher captured in PlayerControlViewModel2; the snapshot worker threads use it to
        /// update bound state.
        /// </summary>
        private Dispatcher _dispatcher;

        private int _beforeID = -1;

        /// <summary>
        /// True unless started with six or seven arguments naming an existing file. It selects the
        /// registry snap folder, ELVEMEXStarted and the pipe hand-back.
        /// </summary>
        private bool SinglePlayer = true;
        /// <summary>
        /// Initial volume passed to a new VideoPlayer, and the value VideoPlayerVolume forwards to
        /// the player.
        /// </summary>
        private int _Volume = 128;
        /// <summary>
        /// Counts position events so that TimeStamp is refreshed only on every fourth one.
        /// </summary>
        private int fpscounter = 0;

        public bool CloseHandlerHandeled = false;

        public PlayerControlViewModel()
        {
            //empty - only for XAML
        }

        /// <summary>
        /// Accepts four argument shapes. Seven arguments skip the first one and read ID, width,
        /// height, path, duration and position from indexes 1 to 6. Six arguments read them from 0
        /// to 5. One or two arguments take the path from the last one and use 320x240 with duration
        /// and position -1. Any other count, including seven with a missing file, executes
        /// CloseCommand. With one, two or six arguments and a missing file, the method returns
        /// without starting anything.
        /// </summary>
        public void PlayerControlViewModel1(string[] StartArgs)
        {
            // The six- and seven-argument forms are the only ones that clear SinglePlayer;
            // Convert.ToInt32 and Convert.ToInt64 throw FormatException on non-numeric arguments.
            if (StartArgs.Length == 7 && System.IO.File.Exists(StartArgs[4]))
            {
                SinglePlayer = false;
                PlayerControlViewModel2(Convert.ToInt32(StartArgs[1]), Convert.ToInt32(StartArgs[2]), Convert.ToInt32(StartArgs[3]), StartArgs[4], Convert.ToInt64(StartArgs[5]), Convert.ToInt32(StartArgs[6]));
                return;
            }

            if (StartArgs.Length == 6)
            {
                if (System.IO.File.Exists(StartArgs[3]))
                {
                    SinglePlayer = false;
                    PlayerControlViewModel2(Convert.ToInt32(StartArgs[0]), Convert.ToInt32(StartArgs[1]), Convert.ToInt32(StartArgs[2]), StartArgs[3], Convert.ToInt64(StartArgs[4]), Convert.ToInt32(StartArgs[5]));
                    return;
                }
            }
            else if (StartArgs.Length == 2)
            {
                if (System.IO.File.Exists(StartArgs[1]))
                {
                    PlayerControlViewModel2(0, 320, 240, StartArgs[1], -1, -1);
                    return;
                }
            }
            else if (StartArgs.Length == 1)
            {
                if (System.IO.File.Exists(StartArgs[0]))
                {
                    PlayerControlViewModel2(0, 320, 240, StartArgs[0], -1, -1);
                    return;
                }
            }
            else
            {
                {
                    CloseCommand.Execute(null);
                }
                return;
            }

           
        }

        /// <summary>
        /// Must run on the UI thread, because it captures Dispatcher.CurrentDispatcher for the
        /// worker threads, and it starts playback at its end.
        /// </summary>
        public void PlayerControlViewModel2(int SelectedVideoItemID, int width, int heigth, string SelectedVideoItemFullName, long Duration,int PositionID)
        {
            _PositionID = PositionID;
            _dispatcher = Dispatcher.CurrentDispatcher;

            _duration = Duration;

            // The starting window is 500 wide, with height from the aspect ratio, raised to at
            // least 420. For a 240x320 source the ratio is 0.75, the height is
            // (int)(500/0.75)=666, which is above 420, so the window is 500x666.
            _aspectratio = (float)width / (float)heigth;
            int rejustwidth = 500;
            int rejustheight = (int)((500 / _aspectratio));
            if(rejustheight < 420)
            {
                rejustheight = 420;
                rejustwidth = (int)((420 * _aspectratio));
            }
            _width = rejustwidth;
            _heigth = rejustheight;

            // Landscape fits the video to the window width, portrait to the height. In the 240x320
            // example _vheigth is 666 and _vwidth is (int)(666*0.75)=499.
            if(_aspectratio >= 1){
                    _vwidth = _width;
                   _vheigth = (int)((_vwidth / _aspectratio));

               }
              else
                {
                    _vheigth = _heigth;
                    _vwidth = (int)((_vheigth * _aspectratio));
                }
      
            // Only the multi-player form reads the snap folder from the registry. A missing key
            // keeps My Pictures, and a non-string value makes the cast throw, which the empty
            // catch ignores, so the default stays.
            if(!SinglePlayer){

                // Get Snap Directory from Registry
                RegistryKey rk1 = Registry.CurrentUser.OpenSubKey("Software\\Contoso Imaging\\Forensic Video Report 5.0");
                if (rk1 != null)
                {
                    try
                    {
                        _snapdir = (string)rk1.GetValue("SnapDir", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                    }
                    catch (Exception e)
                    {
                      
                    }
                }

            }

            MinimizeCommand = new RelayCommand(param => this.ExecuteMinimizeCommand());
            MaximizeCommand = new RelayCommand(param => this.ExecuteMaximizeCommand());

            FrameStep = new RelayCommand(param => this.ExecuteFrameStep());
            FrameStepTen = new RelayCommand(param => this.ExecuteFrameStepTen());
            FrameSnap = new RelayCommand(param => this.ExecuteFrameSnap());
            FrameSnapSave = new RelayCommand(param => this.ExecuteFrameSnapSave());

            // Closing runs through RequestClose, so ExecuteCloseCommand stops the player and hands
            // back the snapshot table.
            RequestClose += ExecuteCloseCommand;

            PlayCommand = new RelayCommand(param => this.ExecutePlayCommand());
            StopCommand = new RelayCommand(param => this.ExecuteStopCommand());
            ToggleMuteCommand = new RelayCommand(param => this.ExecuteToggleMuteCommand());

            _SelectedVideoItemID = SelectedVideoItemID;
            _SelectedVideoItemFullName = SelectedVideoItemFullName;
            FileInfo fi = new FileInfo(SelectedVideoItemFullName);
            _SelectedVideoItemFileName = fi.Name;

            // Column layout of the table sent to the pipe service: timestamp string, JPEG byte
            // array and position as double.
            _FrameTableShort = new DataTable("framerecord");
            _FrameTableShort.Columns.Add(new DataColumn("timestamp", System.Type.GetType("System.String")));
            _FrameTableShort.Columns.Add(new DataColumn("frame", System.Type.GetType("System.Byte[]")));
            _FrameTableShort.Columns.Add(new DataColumn("timeposition", System.Type.GetType("System.Double")));

            // Creates the player from the fields set above, including _VideoPanelHandle and
            // _Volume.
            ExecutePlayCommand();

        }

        public void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ExecuteStopCommand();
        }

        public void WindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        public void WindowMaximizeDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }

        public void IconDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            {CloseCommand.Execute(null);}             
        }

        public ICommand PlayCommand
        {
            get;
            private set;
        }

        public ICommand StopCommand
        {
            get;
            private set;
        }

        public ICommand ToggleMuteCommand
        {
            get;
            private set;
        }

        public ICommand MinimizeCommand
        {
            get;
            private set;
        }

        public ICommand MaximizeCommand
        {
            get;
            private set;
        }

        public ICommand FrameStep
        {
            get;
            private set;
        }

        public ICommand FrameStepTen
        {
            get;
            private set;
        }

        public ICommand FrameSnap
        {
            get;
            private set;
        }

        public ICommand FrameSnapSave
        {
            get;
            private set;
        }

        public Visibility ELVEMEXStarted
        {
            get{
                if (SinglePlayer)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }

                }
        }

        /// <summary>
        /// Sets the window height and refits the video. Landscape starts from the full width and
        /// shrinks if the height no longer fits, and portrait starts from the new height. Example:
        /// ratio 2, width 800, height set to 300 gives 800x400 first; 400 exceeds 300, so the video
        /// becomes 600x300.
        /// </summary>
        public int Height
        {
            get { return _heigth; }
            set
            {
                _heigth = value;

                if (_aspectratio >= 1)
                {
                    _vwidth = _width;
                    _vheigth = (int)((_vwidth / _aspectratio));
                    if (_vheigth > _heigth)
                    {
                        _vheigth = _heigth;
                        _vwidth = (int)((_vheigth * _aspectratio));
                    }

                }
                else
                {
                    _vheigth = value;
                    _vwidth = (int)((_vheigth * _aspectratio));
                    if (_vwidth > _width)
                    {
                        _vwidth = _width;
                        _vheigth = (int)((_vwidth / _aspectratio));
                    }
                }

                OnPropertyChanged("VideoHeight");
                OnPropertyChanged("VideoWidth");
            }
        }

        /// <summary>
        /// Same fitting as Height, starting from the new width. Example: ratio 2, height 420, width
        /// set to 600 gives 600x300, which fits, so it is kept.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;

                if (_aspectratio >= 1)
                {
                   _vwidth = value;
                   _vheigth = (int)((_vwidth / _aspectratio));
                    if( _vheigth > _heigth)
                    {
                        _vheigth = _heigth ;
                        _vwidth = (int)((_vheigth * _aspectratio));
                    }

               }
              else
                {
                    _vheigth = _heigth;
                    _vwidth = (int)((_vheigth * _aspectratio));
                    if (_vwidth > _width)
                    {
                        _vwidth = _width;
                        _vheigth = (int)((_vwidth / _aspectratio));
                    }
                }

                OnPropertyChanged("VideoWidth");
                OnPropertyChanged("VideoHeight");
            }
        }

        public int VideoHeight
        {
            get { return _vheigth; }
        }

        public int VideoWidth
        {
            get { return _vwidth; }
        }

        public Visibility PlayerVisibility
        {
            get
            {
                return _PlayerVisibility;
            }

            set
            {
                _PlayerVisibility = value;
                OnPropertyChanged("PlayerVisibility");
            }
        }

        public WindowState MainWindowState
        {
            get
            {
                return _MainWindowState;
            }

            set
            {
                _MainWindowState = value;
            }
        }

        public string MainWindoMaximizeBox
        {
            get
            {
                return _MainWindoMaximizeBox;
            }

            set
            {
                _MainWindoMaximizeBox = value;
            }
        }

        /// <summary>
        /// Returns an empty brush while no player exists, so the binding always gets a non-null
        /// value.
        /// </summary>
        public ImageBrush ThreeDSurface
        {
            get
            {
                if (_VideoPlayer != null)
                {
                    return _VideoPlayer.ThreeDSurface;
                }

                return new ImageBrush();
            }
        }

        /// <summary>
        /// Builds a new BitmapImage on every read by encoding either the last snapshot or the
        /// bundled placeholder as JPEG. OnLoad caching decodes the whole stream inside EndInit,
        /// which lets the stream be disposed before the image is returned.
        /// </summary>
        public BitmapImage SnapImage
        {
            get
            {
                BitmapImage _image = new BitmapImage();
                using (var ms = new MemoryStream())
                {
                    if (_SnapImage == null)
                    { Properties.Resources.videoRole.Save(ms, ImageFormat.Jpeg); }
                    else
                    { _SnapImage.Save(ms, ImageFormat.Jpeg); }
                    ms.Position = 0;

                    _image.BeginInit();
                    _image.StreamSource = ms;
                    _image.CacheOption = BitmapCacheOption.OnLoad;
                    _image.EndInit();
                }

                return _image;
            }
        }

        public bool isSnapped
        {
            get
            {
                return _isSnapped;
            }
            set
            {
                _isSnapped = value;
                OnPropertyChanged("isSnapped");
            }
        }

        /// <summary>
        /// Hidden while a video is loaded and paused or playing; the setters of IsPlaying, IsPaused
        /// and IsPausedOrPlaying raise its change notification.
        /// </summary>
        public Visibility PlayerCircleVisibility
        {
            get
            {
                if (IsPausedOrPlaying)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }

            }
        }

        public bool IsPlaying
        {
            get
            {
                return _IsPlaying;
            }

            set
            {
                _IsPlaying = value;
                OnPropertyChanged("IsPlaying");
                OnPropertyChanged("PlayerCircleVisibility");
            }
        }

        public bool IsPaused
        {
            get
            {
                return _IsPaused;
            }

            set
            {
                _IsPaused = value;
                OnPropertyChanged("IsPaused");
                OnPropertyChanged("PlayerCircleVisibility");
            }
        }

        /// <summary>
        /// Reads false when there is no player or the player's ID differs from the selected item,
        /// whatever the stored flag holds.
        /// </summary>
        public bool IsPausedOrPlaying
        {
            get
            {
                if(_VideoPlayer == null)
                    return false;
                
                if(_SelectedVideoItemID != _VideoPlayer.ID)
                    return false;

                return _IsPausedOrPlaying;
            }

            set
            {
                _IsPausedOrPlaying = value;
                OnPropertyChanged("IsPausedOrPlaying");
                OnPropertyChanged("PlayerCircleVisibility"); 
            }
        }

       /// <summary>
       /// Red when the player is muted; otherwise, and when there is no player, the
       /// semi-transparent grey-blue from the colour string.
       /// </summary>
       public System.Windows.Media.Brush IsMute
        {
           get
           {
               if (_VideoPlayer != null)
               {
                   if (_VideoPlayer.IsMute)
                   {
                       BrushConverter converter = new System.Windows.Media.BrushConverter();
                       return System.Windows.Media.Brushes.Red;
                   }
                   else
                   {
                       BrushConverter converter = new System.Windows.Media.BrushConverter();
                       return (System.Windows.Media.Brush)converter.ConvertFrom("#99B6BCCF");
                   }
               }

               BrushConverter converter2 = new System.Windows.Media.BrushConverter();
               return (System.Windows.Media.Brush)converter2.ConvertFrom("#99B6BCCF");

           }
       }



        /// <summary>
        /// Same rule as IsMute with a different colour pair.
        /// </summary>
        public System.Windows.Media.Brush IsMuteLite
        {
            get
            {
                {
                    if (_VideoPlayer != null)
                    {
                        if (_VideoPlayer.IsMute)
                        {
                            BrushConverter converter = new System.Windows.Media.BrushConverter();
                            return (System.Windows.Media.Brush)converter.ConvertFrom("Red");
                        }
                        else
                        {
                            BrushConverter converter = new System.Windows.Media.BrushConverter();
                            return (System.Windows.Media.Brush)converter.ConvertFrom("#FF626E7A");
                        }
                    }

                    BrushConverter converter2 = new System.Windows.Media.BrushConverter();
                    return (System.Windows.Media.Brush)converter2.ConvertFrom("#FF626E7A");
                }
             }
        }

        /// <summary>
        /// Forwards the volume to the player when one exists, but raises the mute brush
        /// notifications only when the value is 0.
        /// </summary>
        public int VideoPlayerVolume
        {
            get
            {
                return _Volume;
            }

            set
            {
                _Volume = value;
                if (_VideoPlayer != null)
                {
                    {
                        _VideoPlayer.Volume(_Volume);
                        if (_Volume == 0)
                        {
                            OnPropertyChanged("IsMute");
                            OnPropertyChanged("IsMuteLite");
                        }

                    }
                }
            }
        }

        public bool IsNextVideoEnabled
        {
            get
            {
                return _NextVideo;
            }

            set
            {
                _NextVideo = value;
                OnPropertyChanged("IsNextVideoEnabled");
            }
        }

        public int VideoPlayerPosition
        {
            get
            {
                return _VideoPlayerPosition;
            }

            set
            {
                _VideoPlayerPosition = value;
                OnPropertyChanged("VideoPlayerPosition");
            }
        }

        /// <summary>
        /// Turns seconds into a time of day from DateTime(0). For example, 3725 seconds shows
        /// 01:02:05; the HH format starts again at 00 after 24 hours.
        /// </summary>
        public string Duration
        {
            get
            {
                if (_VideoPlayer != null)
                {
                    DateTime d = new DateTime(0);
                    d = d.AddSeconds(_VideoPlayer.Current_Duration());
                    return String.Format("{0:HH:mm:ss}", d);
                }
                return "";
            }
        }

        public string TimeStamp
        {
            get
            {
                if (_VideoPlayer != null)
                {
                    DateTime d = new DateTime(0);
                    d = d.AddSeconds(_VideoPlayer.Current_Position());
                    return String.Format("{0:HH:mm:ss}", d);
                }
                return "";
            }
        }

        /// <summary>
        /// Text like "Frame 12 of 300"; SaveBMP also puts this text into the snapshot file name.
        /// </summary>
        public string FrameNo
        {
            get
            {
                if (_VideoPlayer != null)
                {
                    return "Frame " + _VideoPlayer.Current_FrameNo().ToString() + " of " + _VideoPlayer.Current_FramesCount().ToString();
                }
                return "";
            }
        }

        public string Status
        {
            get
            {
                if (_VideoPlayer != null)
                {
                    return _VideoPlayer.Status2;
                }
                return "";
            }
        }

        public IntPtr VideoPanelHandle
        {
            get { return _VideoPanelHandle; }
            set { _VideoPanelHandle = value; }
            }

        public int TopBorderHeight
        {
            get { return _TopBorderHeight; }
        }

        /// <summary>
        /// With Ctrl held, seeks to 0 and steps two frames. Otherwise the click x is scaled to
        /// 0..100 of the bar width. For example, on a 400-wide bar the multiplier is 4, so a click
        /// at x=150 seeks to 37. Values outside 0..100 fall back to 0.
        /// </summary>
        public void D3DProgressClicked(object sender, MouseButtonEventArgs e)
        {
            if (_VideoPlayer != null)
            {

                int Value = 0;

                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    _VideoPlayer.Seek(Value);
                    _VideoPlayer.FramePP();
                    _VideoPlayer.FramePP();
                    return;
                }
                else
                {
                    System.Windows.Point position = e.GetPosition((IInputElement)sender);

                    double multiplyer = ((ProgressBar)sender).ActualWidth / 100.0;
                    double xPosition = position.X;
                    Value = (int)(xPosition / multiplyer);

                    if ((Value < 0) || (Value > 100))
                    {
                        Value = 0;
                    }
                    _VideoPlayer.Seek(Value);
                }
            }
        }


        /// <summary>
        /// The first call creates the player and hooks its four events. Later calls go to Pause on
        /// the existing player. Every call refreshes the surface and status bindings.
        /// </summary>
        private void ExecutePlayCommand()
        {
            if (_VideoPlayer == null)
            {
                System.Windows.Forms.Panel dummy = new System.Windows.Forms.Panel();
                _VideoPlayer = new VideoPlayer(_SelectedVideoItemFullName, _SelectedVideoItemFileName, _VideoPanelHandle, _SelectedVideoItemID, _duration, 320, 240, 320, 240, _fullscreen,_Volume, "");

                if (_VideoPlayer.ID < 0) //VideoPlayer could not be loaded
                {
                    _VideoPlayer = null; //remove it from memory
                    return;
                }
                // The end-of-file flag is reset for each new player instance.
                _beforeID = _VideoPlayer.ID;
                _IsEndOfFileReached = false;
                _VideoPlayer.VideoChangedState += new EventHandler(VideoPlayerChangedState);
                _VideoPlayer.VideoChangedPosition += new EventHandler(VideoPlayerChangedPosition);
                _VideoPlayer.ManualSnapShootReady += new EventHandler(VideoPlayerNewBitmap);
                _VideoPlayer.BackButtonPressed += new EventHandler(BackButtonPressed);
            }
            else
            {
                _VideoPlayer.Pause();   
            }
            OnPropertyChanged("ThreeDSurface");
            OnPropertyChanged("Status");

        }

        /// <summary>
        /// After StopVideo, each unsubscribe checks _VideoPlayer again, because the field can be
        /// cleared while StopVideo runs if it raises a Closed state. A newly built EventHandler for
        /// the same method equals the hooked one, so -= removes it.
        /// </summary>
        private void ExecuteStopCommand()
        {
            if (_VideoPlayer != null)
            {
                int ID = _VideoPlayer.ID;
                _VideoPlayer.StopVideo();

                if (_VideoPlayer != null) { _VideoPlayer.VideoChangedState -= new EventHandler(VideoPlayerChangedState); }
                if (_VideoPlayer != null) { _VideoPlayer.VideoChangedPosition -= new EventHandler(VideoPlayerChangedPosition); }
                if (_VideoPlayer != null) { _VideoPlayer.ManualSnapShootReady -= new EventHandler(VideoPlayerNewBitmap); }
                if (_VideoPlayer != null) { _VideoPlayer.BackButtonPressed -= new EventHandler(BackButtonPressed); }
                
                    _VideoPlayer = null;
            }

            OnPropertyChanged("ThreeDSurface");
            OnPropertyChanged("Status");

            return;
        }

        private void ExecuteToggleMuteCommand()
        {
            if (_VideoPlayer != null)
            {
                _VideoPlayer.Mute();
                OnPropertyChanged("IsMute");
                OnPropertyChanged("IsMuteLite");
            }
        }

        public void ExecuteFrameStep()
        {
            if (_VideoPlayer != null)
            {
                _VideoPlayer.FramePP();
            }
        }

        public void ExecuteFrameStepTen()
        {
            if (_VideoPlayer != null)
            {
                _VideoPlayer.Frame10PP();
            }
        }

        public void ExecuteFrameSnap()
        {
            if (_VideoPlayer != null)
            {
                _VideoPlayer.SnapFrame();
            }
        }

        /// <summary>
        /// The flag set here routes the next snapshot event to SaveFrameFunction instead of
        /// SnapFrameFunction.
        /// </summary>
        public void ExecuteFrameSnapSave()
        {
            if (_VideoPlayer != null)
            {
                _SnapSave = true;
                _VideoPlayer.SnapFrame();
            }
        }

        /// <summary>
        /// Reads the state from _VideoPlayer, not from sender. Closed also stops the player and
        /// releases it. FullscreenChange only re-reads the volume. EndReached keeps the fullscreen
        /// value for the next player created by ExecutePlayCommand.
        /// </summary>
        public void VideoPlayerChangedState(object sender, EventArgs e)
        {
            switch (_VideoPlayer.VideoState)
            {
                case VideoStatus.Playing:
                    {
                        IsPlaying = true;
                        IsPaused = false;
                        IsPausedOrPlaying = true;
                        OnPropertyChanged("Duration");
                        break;
                    }
                case VideoStatus.Paused:
                    {
                        IsPlaying = false;
                        IsPaused = true;
                        IsPausedOrPlaying = true;
                        break;
                    }
                case VideoStatus.Closed:
                    {
                        IsPlaying = false;
                        IsPaused = false;
                        IsPausedOrPlaying = false;
                        ExecuteStopCommand();
                        break;
                    }
                case VideoStatus.FullscreenChange:
                    {
                        _Volume = _VideoPlayer.GetVolume();
                        OnPropertyChanged("IsMute");
                        OnPropertyChanged("IsMuteLite");
                        break;
                    }
                case VideoStatus.Stopped:
                    {
                        IsPlaying = false;
                        IsPaused = false;
                        IsPausedOrPlaying = false;
                        break;
                    }
                case VideoStatus.EndReached:
                    {
                        _fullscreen = _VideoPlayer.Current_Fullscreen();
                        _IsEndOfFileReached = true;
                        break;
                    }
                    
            }
            OnPropertyChanged("ThreeDSurface");
        }

        /// <summary>
        /// Runs once per position event. Status and FrameNo refresh every time; TimeStamp refreshes
        /// when the counter reaches 4 and starts again.
        /// </summary>
        public void VideoPlayerChangedPosition(object sender, EventArgs e)
        {
            VideoPlayerPosition = _VideoPlayer.Current_PositionPercent();
            OnPropertyChanged("Status");
            OnPropertyChanged("FrameNo");
            fpscounter++;
            if (fpscounter == 4)
            {
                fpscounter = 0;
                OnPropertyChanged("TimeStamp");
            }
        }

        /// <summary>
        /// Each snapshot event starts one STA thread that copies the player's SnapImage into a new
        /// Bitmap, so the copy belongs to the worker.
        /// </summary>
        public void VideoPlayerNewBitmap(object sender, EventArgs e)
        {
            if(_SnapSave)
            {
                _SnapSave = false;
                if(sender != null)
                { 
                // The Bitmap copy is made inside the worker thread when it starts, from the player
                // that raised the event, which a stop or close may have cleared from _VideoPlayer.
                var tWorker = new Thread(() => SaveFrameFunction(new Bitmap(((VideoPlayer)sender).SnapImage)));
                tWorker.SetApartmentState(ApartmentState.STA);
                tWorker.Start();
                }
            }else
            {
                if (sender != null)
                {
                    // Same copy-on-start as above, for a snapshot that goes into the table instead
                    // of a file.
                    var tWorker = new Thread(() => SnapFrameFunction(new Bitmap(((VideoPlayer)sender).SnapImage)));
                    tWorker.SetApartmentState(ApartmentState.STA);
                    tWorker.Start();
                }
            }
        }

        /// <summary>
        /// Encodes the JPEG on the worker thread. On the UI thread it then shows the frame and adds
        /// a table row with the current TimeStamp text, position and encoded bytes.
        /// </summary>
        private void SnapFrameFunction(Bitmap returnImage)
        { 
            MemoryStream ms = new MemoryStream();
            returnImage.Save(ms, ImageFormat.Jpeg);
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                _SnapImage = returnImage;
                OnPropertyChanged("SnapImage");
                isSnapped = true;

                //store the snapshot 
                DataRow dr = _FrameTableShort.NewRow();
                dr["timestamp"] = TimeStamp;
                dr["timeposition"] = _VideoPlayer.Current_Position();
                dr["frame"] = ms.GetBuffer();
                _FrameTableShort.Rows.Add(dr);
            }));
        }

        /// <summary>
        /// Shows the frame on the UI thread first; the file write then runs on the worker after
        /// Invoke returns.
        /// </summary>
        private void SaveFrameFunction(Bitmap returnImage)
        {
            _dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                _SnapImage = returnImage;
                OnPropertyChanged("SnapImage");
                isSnapped = true;
            }));
            SaveBMP(ref returnImage, _snapdir, _SelectedVideoItemFileName);
                      

        }

        /// <summary>
        /// Builds the path from the snap folder, the video file name and the FrameNo text, adding
        /// ".jpg". If the first save throws, the frame is drawn into a new bitmap of the same size
        /// and pixel format, the original is disposed, and the copy is saved and handed back
        /// through ref.
        /// </summary>
        private void SaveBMP(ref Bitmap bmp, string SnapDir, string VideoFileName)
        {
            string filename = SnapDir + "\\";
            filename = filename + VideoFileName + "_" + FrameNo;

            try
            {
                bmp.Save(filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch
            {
                Bitmap enlargedImage = new Bitmap(bmp.Width, bmp.Height, bmp.PixelFormat);
                Graphics gr = Graphics.FromImage(enlargedImage);
                gr.DrawImage(bmp, new System.Drawing.Point(0, 0));
                gr.Dispose();
                bmp.Dispose();
                enlargedImage.Save(filename + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                bmp = enlargedImage;


            }
        }

        /// <summary>
        /// Toggles the top border between 60 and 0 each time the player reports its back button.
        /// </summary>
        public void BackButtonPressed(object sender, EventArgs e)
        {
            if (_TopBorderHeight == 60)
            {
                _TopBorderHeight = 0;
            }
            else
            {
                _TopBorderHeight = 60;
            }
            OnPropertyChanged("TopBorderHeight");
        }

        public void ExecuteMinimizeCommand()
        {
            MainWindowState = WindowState.Minimized;
            OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// Switches only between Normal and Maximized, updating the button glyph. From Minimized
        /// nothing changes, though both notifications still fire.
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
        /// Stops the player and hides the view. Then, only in the multi-player form and only if
        /// snapshots were taken, sends the table with the item and position IDs to the pipe
        /// service. Any failure to connect or send is swallowed.
        /// </summary>
        public void ExecuteCloseCommand(object sender, EventArgs e)
        {
            {
                ExecuteStopCommand();
                PlayerVisibility = Visibility.Hidden;
                if (!SinglePlayer)
                {
                    if (_FrameTableShort.Rows.Count > 0)
                    {
                        try
                        {
                            String NETPIPE_PLAY_URI_ = "net.pipe://localhost/FVRPLAY/NetNamedPipeBindingHostPlay";
                            // Pipe security is off, and buffer and message limits are raised close
                            // to Int32.MaxValue so that a table of JPEG byte arrays fits in one
                            // message.
                            System.ServiceModel.NetNamedPipeBinding objPipeBinding_ = new System.ServiceModel.NetNamedPipeBinding(System.ServiceModel.NetNamedPipeSecurityMode.None);
                            objPipeBinding_.MaxBufferSize = Int32.MaxValue - 1;
                            objPipeBinding_.MaxReceivedMessageSize = Int32.MaxValue - 1;
                            System.ServiceModel.EndpointAddress objEPointAddress_ = new System.ServiceModel.EndpointAddress(NETPIPE_PLAY_URI_);
                          EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService objPipeProxy_ = System.ServiceModel.ChannelFactory<EWF.NetNamedPipeBinding.Interfaces.IEWFPlayService>.CreateChannel(objPipeBinding_, objEPointAddress_);
                                    
                          // Disposing the proxy through IDisposable closes the channel after the
                          // single ManualDataTable call.
                          using(objPipeProxy_ as IDisposable){
                            
                          try{
                              objPipeProxy_.ManualDataTable(_SelectedVideoItemID,_PositionID,_FrameTableShort);
                          }
                          catch
                          {
                              return;
                          }
                          }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

     }

  
}
