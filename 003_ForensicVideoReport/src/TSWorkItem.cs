/*
 * Runs a time-segment job for one video file: Perform starts libavewfSeg.exe with mode 2 and a
 * segment length, then waits for it to exit. The constructors set the path, ID and segment value;
 * the seven-argument one also stores the event handlers and two Intel values. The private
 * forwarders pass bitmap and progress notifications on to the public events.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Runtime.ExceptionServices;
using System.Diagnostics;

namespace Forensic_Video_Report
{
    public class TSWorkItem : WorkItem
    {
        public event EventHandler _TSPreviewProgress;
        public event EventHandler _TSPreviewNewBitmap;

        private int _Intel;
        private int _IntelHW;

        private string _filename = "";
        /// <summary>
        /// Stays 10 unless the three- or seven-argument constructor supplies another value.
        /// </summary>
        private int _timesegment = 10;

        public TSWorkItem(string Name, int ThisFileID)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
        }

        // Constructors... for UseExe mode ...
        public TSWorkItem(string Name, int ThisFileID, int TimeSegment, EventHandler TSPreviewProgress, EventHandler TSPreviewNewBitmap, int Intel, int IntelHW)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            this._timesegment = TimeSegment;
            this._TSPreviewNewBitmap = TSPreviewNewBitmap;
            this._TSPreviewProgress = TSPreviewProgress;
            this._Intel = Intel;
            this._IntelHW = IntelHW;

            System.Threading.Thread.Sleep(10);
        }

        public TSWorkItem(string Name, int ThisFileID, int TimeSegment)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            this._timesegment = TimeSegment;
        }

        // public access to the data inside the object
        public String Name()
        {
            return _filename;
        }

        public Int32 FileID()
        {
            return ID;
        }

        private static Random random = new Random();

        private enum SegmentSelector
        {
            Triple,
            Percent,
            Time,
            Content,
            ContentNablet
        }

        /// <summary>
        /// Under .NET Framework this attribute lets the empty catch also take corrupted-state
        /// exceptions, so Perform ends silently on any failure.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Perform()
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Application.StartupPath + @"\libavewfSeg.exe";
                // Example: clip.mp4, ID 2 and the default segment give "clip.mp4" 2 D P 2 10, with
                // D and P the Duration and POSITION values. This mode ends with the segment value
                // and sends no no-seek value.
                process.StartInfo.Arguments = " \"" + _filename + "\" " + ID + " " + Duration + " " + POSITION + " " + 2 + " " + _timesegment;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // The calling thread waits here until the exe exits; the exit code is not checked.
                process.WaitForExit();
            }
            catch
            {
            }
        }

        void TSNewBitmap(object sender, EventArgs e)
        {
            // Passes sender and arguments unchanged to the _TSPreviewNewBitmap subscribers.
            _TSPreviewNewBitmap(sender, e);
        }

        /// <summary>
        /// Raises _TSPreviewProgress only when a handler is attached.
        /// </summary>
        void ProgressChangeTS(object sender, EventArgs e)
        {
            // force the Notify event to invoke...
            if (_TSPreviewProgress != null)
                _TSPreviewProgress(sender, e);
        }
    }
}
