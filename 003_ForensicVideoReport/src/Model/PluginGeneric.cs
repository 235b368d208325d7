/*
 * Launches an external program named by Excuter for a selected video item, passing its path, id
 * and position on the command line, or calls StartExcuter instead when SingleMode is off. The
 * constructor wires ExecuteCommand to ExecuteExecuteCommand so a view can bind to it. Any
 * exception from the launch is shown in a message box rather than rethrown.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using Forensic_Video_Report.Properties;
using System.Windows.Input;
using libavewfPlay;

namespace Forensic_Video_Report.Model
{
    public class PluginGeneric : Plugin
    {
        public PluginGeneric()
        {
            // The lambda forwards the command parameter unchanged, so whatever the binding passes
            // as CommandParameter arrives as SelectedVideoItem.
            ExecuteCommand = new RelayCommand((param) => this.ExecuteExecuteCommand(param));
        }

        [HandleProcessCorruptedStateExceptions]
        public override void Execute()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        public override void ExecuteExecuteCommand(Object SelectedVideoItem)
        {
            // The cast sits before the try block, so a parameter of another type throws here and
            // is not caught by the message box handler.
            VideoItem videoItem = (VideoItem)SelectedVideoItem;
            try
            {
                if (SingleMode)
                {
                    // A null item, or one whose IsExisting is false, is skipped silently: no
                    // process starts and BeginExecution is not raised.
                    if (videoItem != null && videoItem.IsExisting)
                    {
                        Process p1 = new Process();
                        p1.StartInfo.FileName = Excuter;
                        // The path is quoted so spaces stay one argument, e.g. "C:\v\a b.avi"
                        // FILEID=5 POSITIONID=120 ELVEMEX.
                        p1.StartInfo.Arguments = " \"" + videoItem.FullName +
                           "\" " + "FILEID=" + videoItem.Id +
                           " POSITIONID=" + videoItem.Position +
                           " ELVEMEX";
                            // The prefix goes first, giving e.g. EN "C:\v\a b.avi" FILEID=5
                            // POSITIONID=120 ELVEMEX.
                            if (ENCulture)
                                p1.StartInfo.Arguments = "EN " + p1.StartInfo.Arguments;
                            p1.Start();

                        // Raised only after Start returns, so a failed start jumps to the catch
                        // and listeners are not notified.
                        if (BeginExecution != null)
                            BeginExecution(this, new EventArgs());
                    }
                }
                else
                {
                    // In this branch the selected item is not used.
                    StartExcuter();
                }
            }
            catch (Exception ex)
            {
                // A null InnerException is formatted as an empty string.
                MessageBox.Show(string.Format("PluginGeneric:\r\nMessage: {0}\r\n InnerException: {1}", ex.Message, ex.InnerException),
                Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            };
        }

        #region Команда ExecuteCommand
        public ICommand ExecuteCommand { get; private set; }
        #endregion // Команда ExecuteCommand        
    }
}
