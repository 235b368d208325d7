using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Forensic_Video_Report
{
    /// <summary>
    /// One job for EWFQueue. The queue raises BeginExecution, runs Perform on its own thread and
    /// then raises FinishExecution, passing the item itself as sender. The events are plain
    /// delegate fields, so the queue and the derived items can raise them directly.
    /// </summary>
    public class WorkItem
    {
        public int ID;
        /// <summary>
        /// 1-based position of the video in the list; the handlers look for the item there first.
        /// </summary>
        public int POSITION;
        /// <summary>
        /// Duration of the video in milliseconds, handed on to the segmenter.
        /// </summary>
        public double Duration;

        public EventHandler BeginExecution;
        public EventHandler FinishExecution;

        public virtual void Perform()
        {
        }

        /// <summary>
        /// Runs libavewfSeg.exe beside the program on the file, hidden, and waits until it exits.
        /// The segmenter reads file, ID, duration and position, then the mode number and the
        /// mode's own values (ModeArguments). Failures to start it are swallowed.
        /// </summary>
        protected void RunSegmenter(string FileName, string ModeArguments)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Application.StartupPath + @"\libavewfSeg.exe";
                process.StartInfo.Arguments = " \"" + FileName + "\" " + ID + " " + Duration + " " + POSITION + " " + ModeArguments;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
            }
            catch
            {
            }
        }
    }
}
