/*
 * Backs a window that shows one captured video frame with its timestamp, and lets the user save
 * that frame as a JPEG or read the plugin text. The constructor stores the bitmap, time and source
 * file name, then derives a display size from the source aspect ratio. Frame re-encodes the
 * bitmap, or a placeholder when none was given, into a new BitmapImage on every read. The
 * window-state commands switch between normal and maximized and notify the view by property name,
 * because the setters raise no events themselves.
 */
using Forensic_Video_Report.Model;
using Forensic_Video_Report.Properties;
using Forensic_Video_Report.View;
using libavewfPlay;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.Rendering;
using Microsoft.Win32;
using PdfSharpCore.Pdf;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Forensic_Video_Report.ViewModel
{
    class FrameViewerViewModel : WorkspaceViewModel
    {

        #region - Binding properties -

        /// <summary>
        /// This starts as Normal, the enum default, so the first maximize command maximizes the
        /// window.
        /// </summary>
        private WindowState _MainWindowState;


        private System.Windows.Threading.Dispatcher _dispatcher;

        public WindowState MainWindowState { get => _MainWindowState; set => _MainWindowState = value; }

        private System.Drawing.Image _Bitmap;
        private string _MainWindoMaximizeBox = "\u2610";
        public string MainWindoMaximizeBox { get => _MainWindoMaximizeBox; set => _MainWindoMaximizeBox = value; }
        private string _time = "";
        private string _FileName = "";
        private string _PluginDescription = Properties.Resources.None;
        private float _aspectratio = 1.000F;
        /// <summary>
        /// The display size stays 1x1 until the constructor computes it.
        /// </summary>
        private int _width = 1;
        private int _heigth = 1;

        public int Height { get => _heigth; }
        public int Width { get => _width; }

        /// <summary>
        /// The stored time string is inserted into the localized timestamp format.
        /// </summary>
        public string TimePosition { get => string.Format(Forensic_Video_Report.Properties.Resources.Timestamp, this._time); }

        public BitmapImage Frame
        {
            get
            {
                // A new image is built on each read, so every binding refresh decodes a fresh
                // copy.
                BitmapImage imageSource = new BitmapImage();


                using (MemoryStream memory = new MemoryStream())
                {
                    if (this._Bitmap == null)
                    {
                        // When no frame was supplied, the question-mark resource is shown in its
                        // place.
                        Forensic_Video_Report.Properties.Resources.askmark.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    else
                    {
                        this._Bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }

                    // The stream is rewound after writing so decoding starts at the first byte.
                    memory.Position = 0;
                    imageSource.BeginInit();
                    imageSource.StreamSource = memory;
                    // OnLoad decodes the whole image during EndInit, so the image stays usable
                    // after the using block disposes the stream.
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.EndInit();
                }

                return imageSource;
            }
        }
        public string PluginDescription { get => _PluginDescription; set => _PluginDescription = value; }

        // This part of the code handles all the binding operations for the buttons for this window
        public ICommand MinimizeCommand { get; private set; }
        public ICommand MaximizeCommand { get; private set; }
        public ICommand SaveFrame { get; private set; }
        public ICommand PluginInfo { get; private set; }


        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameViewerViewModel(System.Drawing.Image FrameBitmap, String FrameTime, String FileName, int width, int heigth) : base()
        {
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            this.MinimizeCommand = new RelayCommand((param) => this.ExecuteMinimizeCommand());//Window minimize command
            this.MaximizeCommand = new RelayCommand((param) => this.ExecuteMaximizeCommand());//Window maximize command
            this.SaveFrame = new RelayCommand((param) => this.ExecuteSaveFrame());//Save frame command
            this.PluginInfo = new RelayCommand((param) => this.ExecutePluginInfo());//Plugin info command
            // The handler for this event has an empty body.
            this.RequestClose += ExecuteCloseCommand;
            this._Bitmap = FrameBitmap;
            this._time = FrameTime;
            this._FileName = FileName;
            // The ratio uses float division, so heigth must be nonzero for the size below to make
            // sense.
            this._aspectratio = (float)width /(float) heigth;

            // Width is fixed at 580 and height follows the ratio. For example, 640x480 gives a
            // ratio of 1.333 and a size of 580x435.
            this._width = 580;
            this._heigth = (int)(580f / this._aspectratio);

            // This enforces a minimum height of 420 and widens the frame to keep the ratio. For
            // example, 1920x1080 first gives 580x326, which becomes 746x420.
            if (this._heigth < 420)
            {
                this._heigth = 420;
                this._width = (int)(420f * this._aspectratio);
            };
        }

        // Standard code towards window.

        public void WindowClosing(object sender, CancelEventArgs e)
        {
        }
        public void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }
        public void WindowMaximizeDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ExecuteMaximizeCommand();
        }
        public void IconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseCommand.Execute(null);
        }



        public void ExecuteSaveFrame()
        {

            // The save works on a copy of the frame, or of the placeholder when no frame exists.
            Bitmap _SaveImage = new Bitmap(this._Bitmap ?? Forensic_Video_Report.Properties.Resources.askmark);
            // The default name joins the source file name and the time, with colons changed to
            // hyphens because Windows file names cannot contain colons. For example, clip at
            // 00:01:05 gives clip_00-01-05.jpg.
            System.Windows.Forms.SaveFileDialog _SaveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = Forensic_Video_Report.Properties.Resources.JPEGFilesJpgJpgAllFiles,
                FileName = _FileName + "_" + this._time.Replace(":", "-") + ".jpg",
                OverwritePrompt = true,
                Title = Forensic_Video_Report.Properties.Resources.SaveYourForensicVideoReportFrameTo
            };

            // The frame is written only on OK, and always in JPEG format whatever extension the
            // user types.
            if (_SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _SaveImage.Save(_SaveFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        public void ExecutePluginInfo()
        {
            // This shows the localized "None" text unless PluginDescription has been set.
            MessageBox.Show(this._PluginDescription, Forensic_Video_Report.Properties.Resources.PluginLogInfo, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ExecuteMinimizeCommand()
        {
            MainWindowState = WindowState.Minimized;
            this.OnPropertyChanged("MainWindowState");
        }

        /// <summary>
        /// A minimized window is left as it is, but both notifications below still fire.
        /// </summary>
        public void ExecuteMaximizeCommand()
        {
            // If Windows is Normal, maximize it, then change the symbol on the top right button.
            if (MainWindowState == WindowState.Normal)
            {
                MainWindowState = WindowState.Maximized;
                this.MainWindoMaximizeBox = "\u274F";
            }
            //if it maximized, then normalize it, then change the symbol on the top right button.
            else if (MainWindowState == WindowState.Maximized)
            {
                MainWindowState = WindowState.Normal;
                this.MainWindoMaximizeBox = "\u2610";
            }

            // The setters do not notify, so the view only sees the new state and button symbol
            // through these calls.
            this.OnPropertyChanged("MainWindowState");
            this.OnPropertyChanged("MainWindoMaximizeBox");
        }
        public void ExecuteCloseCommand(object sender, EventArgs e)
        {
        }





        #endregion


    }
}
