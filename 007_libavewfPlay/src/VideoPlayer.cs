/*
 * Drives the libavewf decoder for a single file and presents its frames in WPF. The constructor
 * checks that the file exists, stores the settings, wraps a D3DImage in an ImageBrush and calls
 * Load_n_Play. Load_n_Play runs libav_load_video on a dedicated thread, subscribes to decoder
 * events and pumps messages until the decoder reports that it has loaded. It then attaches the
 * decoder's Direct3D surface to the D3DImage, which is marked dirty on every WPF frame. Decoder
 * callbacks update the progress snapshot, state, status text and snapshot image and raise the
 * public events; on SDL_EVENT_QUIT rendering is torn down and the decoder released, after which
 * Play reloads.
 */
using System;
using System.Threading;

using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WinForms = System.Windows.Forms;
using System.IO;

using System.Drawing;


namespace libavewfPlay
{
    class VideoPlayer
    {
        int _ID;
        string sFileName;
        string sName;

        /// <summary>
        /// Holds the most recent progress snapshot; VideoProgressChange replaces it, so the
        /// Current_* getters return the last reported values.
        /// </summary>
        libavewf.Current CurrentSet = new libavewf.Current();
        /// <summary>
        /// Null until Load_n_Play and again after teardown in Stop or the quit branch of
        /// VideoStateChange; the control methods check it before forwarding.
        /// </summary>
        libavewf.libav _libav;
        public event EventHandler ManualSnapShootReady;
        public event EventHandler VideoEndReached;
        public event EventHandler VideoChangedState;
        public event EventHandler VideoChangedPosition;

        public event EventHandler BackButtonPressed;

        /// <summary>
        /// Load_n_Play polls IsAlive on this thread to stop waiting if the load call ends early.
        /// </summary>
        Thread _libav_thread;
        /// <summary>
        /// Load_n_Play replaces this panel on the decoder thread, so the handle given to
        /// libav_load_video belongs to a panel created on that thread.
        /// </summary>
        WinForms.Panel SDLPanel = new WinForms.Panel();
        libavewf.VideoStatus _VideoState;
        int _Volume = 128;
        long _Duration;

        D3DImage _di;
        ImageBrush ThreeDScene;
        /// <summary>
        /// Pointer to the decoder's Direct3D9 surface; IntPtr.Zero means no surface is attached,
        /// which StopRenderingScene, LostRenderingScene and UpdateScene1 test before touching the
        /// D3DImage.
        /// </summary>
        IntPtr _scene;
        ImageBrush ThreeDScene2 = new ImageBrush();
        libavewf.SIZE VideoSize = new libavewf.SIZE();
        bool NewTexture = false;

        string StatusText = "";
        string StatusText2 = "";
        string StatusText3 = "";

        int _ScreenWidth;
        int _ScreenHeight;
        int _fullscreen;
        string _snapdir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        int ProgressValue;
        System.Drawing.Image NewSnapImage;
        /// <summary>
        /// Dispatcher of the constructing thread, used to raise BackButtonPressed back on that
        /// thread.
        /// </summary>
        System.Windows.Threading.Dispatcher _dispatcher;

        IntPtr _PanelHandle; 


        public VideoPlayer()
        {
        }

        /// <summary>
        /// A missing file makes the constructor return before anything else is set: there is no
        /// decoder or D3DImage, ThreeDSurface stays null, and the control methods do nothing.
        /// </summary>
        public VideoPlayer(string stFileName, string Name, IntPtr PanelHandle, int VideoItemID, long Duration, int Width, int Height, int ScreenWidth, int ScreenHeight, int fullscreen, int Volume, string SnapDir)
        {
            if(File.Exists(stFileName))
            {
                sFileName = stFileName;
                sName = Name;
                _ID = VideoItemID;

                _PanelHandle = PanelHandle;

                _ScreenWidth = ScreenWidth;
                _ScreenHeight = ScreenHeight;

                _snapdir = SnapDir;

                _fullscreen = fullscreen;

                _Duration = Duration;
            }
            else
            {
                return;
            }

            // Captured here so decoder callbacks can later marshal BackButtonPressed to the
            // constructing thread.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            VideoSize.Width = Width;
            VideoSize.Height = Height;

            //Prefered for video to fit full screen
            VideoSize.Width = ScreenWidth;
            // The given Width and Height are overwritten, so the decoder renders at screen size;
            // for example, a 640x480 clip on a 1920x1080 screen is requested at 1920x1080.
            VideoSize.Height = ScreenHeight;

            _Volume = Volume;

            try
            {
                if(_libav != null)
                {
                    Stop();
                }

                 // The D3DImage belongs to the constructing thread, which is why Stop and
                 // VideoStateChange reach StopRenderingScene through _di.Dispatcher.
                 _di = new D3DImage();
                // When the front buffer is lost, for example after a Direct3D device loss,
                // LostRenderingScene rebuilds the surface.
                _di.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(OnIsFrontBufferAvailableChanged);

                ThreeDScene = new ImageBrush(_di);
                _VideoState = libavewf.VideoStatus.NONE;

                // Runs synchronously, so the constructor does not return until the decoder signals
                // that it has loaded or has ended.
                Load_n_Play();
            }
            catch
            {
            }
        }

        public int ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// When the file exists only the name part is returned, so "dir\clip.ewf" gives "clip.ewf";
        /// otherwise the stored path comes back as is.
        /// </summary>
        public string FileName
        {
            get
            {
                if (File.Exists(sFileName))
                {
                    FileInfo fInfo = new FileInfo(sFileName);
                    return fInfo.Name;
                }
                return sFileName;
            }
        }

        public string FullName
        {
            get
            {
                return sFileName;
            }
        }

        /// <summary>
        /// The brush that callers paint with; it shows whatever the decoder surface holds and is
        /// null if the constructor returned early.
        /// </summary>
        public ImageBrush ThreeDSurface {
            get{
                return ThreeDScene;
            }
        }

        public string Status1
        {
            get
            {
                return StatusText;
            }
        }

        public string Status2
        {
            get
            {
                return StatusText2;
            }
        }

        public string Status3
        {
            get
            {
                return StatusText3;
            }
        }

        /// <summary>
        /// Like the other Current_* getters, this returns 0 only when CurrentSet is null and
        /// otherwise gives the value from the last progress event.
        /// </summary>
        public double Current_Duration()
        {
            if (CurrentSet != null)
                return CurrentSet.duration;
            return 0;
        }

        public int Current_FrameNo()
        {
            if (CurrentSet != null)
                return CurrentSet.frameno;
            return 0;
        }

        public int Current_FramesCount()
        {
            if (CurrentSet != null)
                return CurrentSet.framescount;
            return 0;
        }

        public int Current_FPS()
        {
            if (CurrentSet != null)
                return CurrentSet.framespersecond;
            return 0;
        }

        public double Current_Position()
        {
            if (CurrentSet != null)
                return CurrentSet.position;
            return 0;
        }

        public int Current_PositionPercent()
        {
            if (CurrentSet != null)
                return CurrentSet.positionpercent;
            return 0;
        }
        public int Current_Fullscreen()
        {
            if (CurrentSet != null)
                return CurrentSet.fullscreen;
            return 0;
        }

        /// <summary>
        /// Null until the decoder first delivers a bitmap; after that it returns the latest copy.
        /// </summary>
        public System.Drawing.Image SnapImage
        {
            get
            {
                if (NewSnapImage != null)
                {
                    return NewSnapImage;
                }
                return null;
            }
        }

        public int ProgressPercent()
        {
            return ProgressValue;
        }

        public libavewf.VideoStatus VideoState
        {
            get
            {
                return _VideoState;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the decoder reports SDL_EVENT_HELPPAGELOADED; if the
        /// decoder quits or its thread ends first, it returns without rendering.
        /// </summary>
        void Load_n_Play()
        {
            // Resetting the state keeps the wait loop below from exiting on a state left over from
            // a previous run, such as the SDL_EVENT_QUIT that precedes a reload from Play.
            _VideoState = libavewf.VideoStatus.NONE;
            _libav = new libavewf.libav();

            // Exceptions thrown by the load call are appended to the log file along with the item
            // ID and do not leave the thread.
            _libav_thread = new Thread(new ThreadStart(delegate
            {
                try
                {
                    SDLPanel = new WinForms.Panel();
                    _libav.libav_load_video(sFileName, SDLPanel.Handle, VideoSize.Width, VideoSize.Height, _Volume, _Duration);
                }
                catch (Exception ex)
                {
                    System.IO.File.AppendAllText(GlobalVariables.LogFile, string.Format("VideoPlayer_Load_n_Play TSItem:{2}\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException, _ID));
                }
            }));

            _libav_thread.Priority = ThreadPriority.Highest;
            _libav_thread.Name = "MainPlayerThread";
            _libav_thread.SetApartmentState(ApartmentState.MTA);
            _libav_thread.Start();


            try
            {
                // Stop removes these four handlers again, and the quit branch of VideoStateChange
                // removes the first three.
                _libav.VideoProgressUpdate += new EventHandler(VideoProgressChange);
                _libav.VideoStateUpdate += new EventHandler(VideoStateChange);
                _libav.VideoNewBitmap += new EventHandler(VideoNewBitmap);
                _libav.BackButtonPressed += new EventHandler(BackButton_Pressed);


                // Checks every 100 ms while pumping Windows Forms messages, so the calling thread
                // keeps processing messages while it waits.
                while (_VideoState != libavewf.VideoStatus.SDL_EVENT_HELPPAGELOADED)
                {
                    if (_VideoState == libavewf.VideoStatus.SDL_EVENT_QUIT || !_libav_thread.IsAlive)
                        return;
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }

                // Reached only after SDL_EVENT_HELPPAGELOADED, at which point the decoder surface
                // is requested.
                BeginRenderingScene();

            }
            catch(Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Asks the decoder to stop and keeps asking while pumping messages until VideoStateChange
        /// records SDL_EVENT_QUIT, then detaches rendering, unsubscribes and disposes the decoder.
        /// </summary>
        void Stop()
        {
            try
            {
                if (_libav != null)
                {
                    _libav.libav_video_stop();
                }

                // The quit branch of VideoStateChange also disposes the decoder and sets _libav to
                // null, which is why each step after this checks _libav again.
                while (_VideoState != libavewf.VideoStatus.SDL_EVENT_QUIT)
                {
                    System.Windows.Forms.Application.DoEvents();


                    if (_libav != null)
                    {
                        _libav.libav_video_stop();
                    }
 
                }


                // Invoke runs synchronously on the D3DImage's thread; if the quit branch has
                // already cleared _scene, StopRenderingScene does nothing.
                _di.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                         new DelgStopRenderingScene(delegate
                         {
                            StopRenderingScene();
                         }));


                if (_libav != null)
                {
                    _libav.VideoProgressUpdate -= new EventHandler(VideoProgressChange);
                    _libav.VideoStateUpdate -= new EventHandler(VideoStateChange);
                    _libav.VideoNewBitmap -= new EventHandler(VideoNewBitmap);
                    _libav.BackButtonPressed -= new EventHandler(BackButton_Pressed);
                }

                if (_libav != null)
                {
                    _libav.Dispose();
                }

                _libav = null;

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        public void Pause()
        {
            if(_libav != null)
            {
                _libav.libav_video_pause();
            }
        }

        public void FramePP()
        {
            if (_libav != null)
            {
                _libav.libav_video_framepp();
            }
        }

        public void Volume(int value)
        {
            if (_libav != null)
            {
                _libav.libav_set_volume(value);
            }
        }

        public int GetVolume()
        {
            if (_libav != null)
            {
                return _libav.libav_get_volume();
            }
            return 0;
        }

        public void StopVideo()
        {
            Stop();
        }

        /// <summary>
        /// Acts as a toggle: after a quit the file is reloaded from the start, while in PLAY it
        /// calls libav_video_pause; any other state, such as NONE, does nothing.
        /// </summary>
        public void Play()
        {
            if (_VideoState == libavewf.VideoStatus.SDL_EVENT_QUIT)
            {
                Load_n_Play();
            }
            else if (_VideoState == libavewf.VideoStatus.PLAY)
            {
                if (_libav != null)
                {
                    _libav.libav_video_pause();
                }
            }
        }

        public void Frame10PP()
        {
            if (_libav != null)
            {
                _libav.libav_video_frametenpp();
            }
        }

        /// <summary>
        /// The percentage is forwarded unchanged, with no range check here.
        /// </summary>
        public void Seek(int seekpercent)
        {
            if (_libav != null)
            {
                _libav.libav_seek(seekpercent);
            }
        }

        public void Mute()
        {
            if (_libav != null)
            {
                _libav.libav_video_mute();
            }
        }

        /// <summary>
        /// Reports false when there is no decoder.
        /// </summary>
        public bool IsMute
        {
            get
            {
                if (_libav != null && _libav.libav_video_ismute() == true)
                    return true;
                return false;
            }
        }

        public void ResizeD3DImageContainer()
        {
            ResizeThreeDPresenter();
        }

        /// <summary>
        /// Exceptions from the snapshot call are caught and dropped.
        /// </summary>
        public void SnapFrame()
        {
            if (_libav != null)
            {
                try
                {
                    _libav.libav_video_snap();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The decoder passes its Current snapshot as the sender; it is stored and
        /// VideoChangedPosition is raised on whichever thread raised the decoder event.
        /// </summary>
        private void VideoProgressChange(object sender, System.EventArgs e)
        {
            try
            {
                libavewf.Current _cur = (libavewf.Current)sender;
                CurrentSet = _cur;

                if(_cur != null)
                    if (VideoChangedPosition != null)
                        VideoChangedPosition(this, new System.EventArgs());

            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("VideoProgressChange:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), libavewfPlay.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The sender is the new VideoStatus; Status1 becomes its name, and VideoChangedState is
        /// raised with the state itself as the sender.
        /// </summary>
        private void VideoStateChange(object sender, System.EventArgs e)
        {
            try
            {
                _VideoState = (libavewf.VideoStatus)sender;

                StatusText = _VideoState.ToString();

                if (VideoChangedState != null)
                    VideoChangedState(_VideoState, new System.EventArgs());

                // SDL_EVENT_QUIT ends the wait loops in Load_n_Play and Stop; this branch resets
                // progress, stops rendering, detaches handlers and disposes the decoder, so a
                // later Play reloads.
                if(_VideoState == libavewf.VideoStatus.SDL_EVENT_QUIT )
                {
                    ProgressValue = 0;
                    DateTime dt = new DateTime(0);
                    libavewf.Current c = new libavewf.Current
                    {
                        position = 0,
                        frameno = 0
                    };

                    dt = new DateTime(0);
                    dt = dt.AddSeconds(c.position);
                    // The time is DateTime(0) plus the position in seconds, so 75.5 would give
                    // "00:01:15.500 FRAME n"; here both values are zero, giving "00:00:00.000
                    // FRAME 0".
                    StatusText2 = String.Format("{0:HH:mm:ss.fff} FRAME {1}", dt, c.frameno);

                    if (_libav != null)
                    {
                        _di.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new DelgStopRenderingScene(delegate
                         {
                            StopRenderingScene();
                         }));
                    }

                    if (_libav != null)
                    {
                        _libav.VideoProgressUpdate -= new EventHandler(VideoProgressChange);
                        _libav.VideoStateUpdate -= new EventHandler(VideoStateChange);
                        _libav.VideoNewBitmap -= new EventHandler(VideoNewBitmap);
                    }

                    if (_libav != null)
                    {
                        _libav.Dispose();
                    }

                    _libav = null;
                }
                else if (_VideoState == libavewf.VideoStatus.SDL_EVENT_TIME_UP)
                {
                    if (VideoEndReached != null)
                        VideoEndReached(this, new System.EventArgs());
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(string.Format("VideoStateChange:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), libavewfPlay.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void VideoNewBitmap(object sender, System.EventArgs e)
        {
            try
            {
                // Copying into a new Bitmap makes the stored image independent of the decoder's
                // bitmap object.
                Bitmap newbitmaps = new Bitmap((Bitmap)sender);
                NewSnapImage = newbitmaps;

                if (ManualSnapShootReady != null)
                    ManualSnapShootReady(this, new System.EventArgs());
            
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("VideoNewBitmap:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException), libavewfPlay.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Invoke is synchronous and runs on the constructing thread; the event is raised with the
        /// integer 1 as the sender.
        /// </summary>
        private void BackButton_Pressed(object sender, System.EventArgs e)
        {    
                if (BackButtonPressed != null)
                    _dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(delegate()
                    {
                        BackButtonPressed(1, new System.EventArgs());
                    }));
        }

        /// <summary>
        /// Reacts only when the front buffer becomes unavailable.
        /// </summary>
        void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!_di.IsFrontBufferAvailable)
            {               
                LostRenderingScene();
            }
        }

        /// <summary>
        /// If the front buffer is unavailable nothing is attached and _scene stays zero, so
        /// UpdateScene1 and StopRenderingScene skip their work. Otherwise the surface is set as the
        /// back buffer between Lock and Unlock, and OnRendering begins marking it dirty on every
        /// frame.
        /// </summary>
        void BeginRenderingScene()
        {
            if (_di.IsFrontBufferAvailable)
            {
                _scene = _libav.libav_surface();

                _di.Lock();
                _di.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _scene);
                _di.Unlock();

                CompositionTarget.Rendering += OnRendering;
                _libav.VideoNewD3DTexture += VideoNewD3DTexture;
            }
        }

        void StopRenderingScene()
        {
            // The _scene guard makes a second call, such as Stop after the quit branch, do
            // nothing.
            if (_scene != IntPtr.Zero)
            {
                CompositionTarget.Rendering -= OnRendering;
                _libav.VideoNewD3DTexture -= VideoNewD3DTexture;

                _di.Lock();
                _di.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                _di.Unlock();

                _scene = IntPtr.Zero;
            }
        }

        void LostRenderingScene()
        {

            // Detaches as StopRenderingScene does, has the decoder release and set up Direct3D
            // again, then attaches the new surface and resumes per-frame updates.
            if (_scene != IntPtr.Zero)
            {
                CompositionTarget.Rendering -= OnRendering;
                _libav.VideoNewD3DTexture -= VideoNewD3DTexture;

                _di.Lock();
                _di.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                _di.Unlock();

                _libav.libav_D3DRelease();
                _libav.libav_D3DSetup();
                _scene = _libav.libav_surface();

                _di.Lock();
                _di.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _scene);
                _di.Unlock();

                CompositionTarget.Rendering += OnRendering;
                _libav.VideoNewD3DTexture += VideoNewD3DTexture;
            }
        }

        void OnRendering(object sender, EventArgs e)
        {
            UpdateScene1();
        }

        /// <summary>
        /// Marking the whole image dirty makes WPF copy the decoder surface again each frame; for a
        /// 1920x1080 image the rect is (0, 0, 1920, 1080).
        /// </summary>
        void UpdateScene1()
        {
            if (_di.IsFrontBufferAvailable && _scene != IntPtr.Zero)
            {             
                _di.Lock();

                 _di.AddDirtyRect(new Int32Rect(0, 0, (int)_di.Width, (int)_di.Height));

                _di.Unlock();
            }
        }

        void VideoNewD3DTexture(object sender, EventArgs e)
        {
        }

        void ResizeThreeDPresenter()
        {

        }

        /// <summary>
        /// Delegate type used by the synchronous dispatcher calls to StopRenderingScene.
        /// </summary>
        private delegate void DelgStopRenderingScene();
    }
}
