/*
 * Starts the external player named by Excuter for a selected video item, passing its id, width,
 * height, quoted path, duration and position as positional arguments. The constructor binds
 * ExecuteCommand to ExecuteExecuteCommand for use from a view. There is no SingleMode branch, and
 * launch errors are shown in a message box.
 */
using System;
using System.Windows;
using System.Runtime.ExceptionServices;
using Forensic_Video_Report.Properties;
using System.Diagnostics;
using System.Windows.Input;
using libavewfPlay;

namespace Forensic_Video_Report.Model
{
    class PluginlibavPlay : Plugin
    {
        public PluginlibavPlay()
        {
            ExecuteCommand = new RelayCommand((param) => this.ExecuteExecuteCommand(param));
        }

        #region Команда ExecuteCommand
        public ICommand ExecuteCommand { get; private set; }
        #endregion // Команда ExecuteCommand     

        [HandleProcessCorruptedStateExceptions]
        public override void Execute()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        public override void ExecuteExecuteCommand(Object SelectedVideoItem)
        {
            // The cast runs outside the try block, so a parameter of another type is not caught by
            // the handler below.
            VideoItem videoItem = (VideoItem)SelectedVideoItem;
            try
            {
                if (videoItem != null && videoItem.IsExisting)
                {
                    // The array order sets the argument order; the (long) cast drops any
                    // fractional part of the duration.
                    string[] inpt = new string[] {  videoItem.Id.ToString(),
                                videoItem.WidthInt.ToString(),videoItem.HeightInt.ToString(),
                                videoItem.FullName, ((long)videoItem.DurationLong).ToString(), videoItem.Position.ToString()};

                    Process p1 = new Process();
                    p1.StartInfo.FileName = Excuter;

                    // Only the path is quoted, e.g. 5 640 480 "C:\v\a b.avi" 12000 300.
                    p1.StartInfo.Arguments = inpt[0] + " " + inpt[1] + " " + inpt[2] + " \"" + inpt[3] + "\" " + inpt[4] + " " + inpt[5];

                    if (ENCulture)
                        p1.StartInfo.Arguments = "EN " + p1.StartInfo.Arguments; 
                        p1.Start();

                    // Listeners hear of the launch only after Start succeeds; a null or missing
                    // item raises nothing.
                    if (BeginExecution != null)
                        BeginExecution(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("PlayVideoItem:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException),
                Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            };
        }
    }
}
