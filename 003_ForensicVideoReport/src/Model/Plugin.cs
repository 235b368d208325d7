using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Forensic_Video_Report.Properties;
using libavewfPlay;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// A helper program listed on the plug-in tab. ReadXML fills the fields from a plug-in XML
    /// file; the derived classes start Excuter in their own way when the plug-in's
    /// ExecuteCommand runs, and raise BeginExecution once it has started.
    /// </summary>
    public abstract class Plugin
    {
        protected Plugin()
        {
            ExecuteCommand = new RelayCommand((param) => this.ExecuteExecuteCommand(param));
        }

        /// <summary>
        /// Runs ExecuteExecuteCommand with the command parameter (the selected video).
        /// </summary>
        public ICommand ExecuteCommand { get; private set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Copyright { get; set; }
        /// <summary>
        /// Path of the picture shown for the plug-in.
        /// </summary>
        public string Thumb { get; set; }
        /// <summary>
        /// Path of the program to start.
        /// </summary>
        public string Excuter { get; set; }
        /// <summary>
        /// The plug-in works on the selected video, which is handed to it on its command line.
        /// </summary>
        public bool SingleMode { get; set; }

        public EventHandler BeginExecution;

        /// <summary>
        /// The program runs in English (any language but German, as in ReadPlugins), so the
        /// plug-in is started with the EN argument to match.
        /// </summary>
        public bool ENCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName != "de"; }
        }

        /// <summary>
        /// The Thumb picture, or null when there is none.
        /// </summary>
        public BitmapImage ThumbImage
        {
            get
            {
                if (string.IsNullOrEmpty(Thumb) || !File.Exists(Thumb))
                    return null;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(Path.GetFullPath(Thumb));
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            }
        }

        public abstract void Execute();

        public abstract void ExecuteExecuteCommand(Object SelectedVideoItem);

        /// <summary>
        /// Starts Excuter with no file, only the EN argument when ENCulture is set, and raises
        /// BeginExecution. A failure to start is shown, and BeginExecution is not raised.
        /// </summary>
        protected void StartExcuter()
        {
            try
            {
                Process p1 = new Process();
                p1.StartInfo.FileName = Excuter;
                if (ENCulture)
                    p1.StartInfo.Arguments = "EN";
                p1.Start();

                if (BeginExecution != null)
                    BeginExecution(this, new EventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}:\r\nMessage: {1}\r\n InnerException: {2}", GetType().Name, ex.Message, ex.InnerException),
                Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
