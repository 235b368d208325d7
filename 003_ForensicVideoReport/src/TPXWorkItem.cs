/*
 * Runs a segment job for one video file by starting libavewfSeg.exe with mode 1, a count and a
 * no-seek value, then waiting until the process exits. The constructors fill the fields that
 * Perform joins into the argument string. The private forwarders pass bitmap and progress
 * notifications on to the public events when they have subscribers.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Runtime.ExceptionServices;
using System.Diagnostics;

namespace Forensic_Video_Report
{
    public class TPXWorkItem : WorkItem
    {
        public event EventHandler _TriplePreviewProgress;
        public event EventHandler _TriplePreviewNewBitmap;

        private string _filename = "";
        private int[] _percent = new int[]{1, -1};
        /// <summary>
        /// Defaults to 1; only the four-argument constructor changes it, from its parameter named
        /// percent.
        /// </summary>
        private int _tpxcount = 1;
        private int _NoSeek;

        public TPXWorkItem(string Name, int ThisFileID)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
        }

        // Constructors... for UseExe mode ...
        public TPXWorkItem(string Name, int ThisFileID, int[] percent, EventHandler TriplePreviewProgress, EventHandler TriplePreviewNewBitmap, int NoSeek)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            this._TriplePreviewNewBitmap = TriplePreviewNewBitmap;
            this._TriplePreviewProgress = TriplePreviewProgress;
            this._percent = percent;
            this._NoSeek = NoSeek;
            System.Threading.Thread.Sleep(10);
        }

        // Constructors... Internal Logic Mode
        public TPXWorkItem(string Name, int ThisFileID, int percent, int NoSeek)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            // The int named percent is stored as the count that Perform sends right after the mode
            // value.
            _tpxcount = percent;
            _NoSeek = NoSeek;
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

        /// <summary>
        /// Values follow declaration order: Triple 0, Percent 1, Time 2, Content 3, ContentNablet
        /// 4.
        /// </summary>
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
        /// exceptions, so no failure leaves Perform.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Perform()
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Application.StartupPath + @"\libavewfSeg.exe";
                // Example: file clip.mp4, ID 3, count 5 and NoSeek 1 give "clip.mp4" 3 D P 1 5 1,
                // with D and P the Duration and POSITION values. This mode sends two values after
                // the mode, not three percentages.
                process.StartInfo.Arguments = " \"" + _filename + "\" " + ID + " " + Duration + " " + POSITION + " " + 1 + " " + _tpxcount + " " + _NoSeek;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // This blocks until the exe ends; its exit code is ignored.
                process.WaitForExit();
            }
            catch
            {
            }
        }

        void TPNewBitmap(object sender, EventArgs e)
        {
            // With no subscriber the event is null and nothing is raised.
            if (_TriplePreviewNewBitmap != null)
                _TriplePreviewNewBitmap(sender, e);
        }

        void ProgressChange3P(object sender, EventArgs e)
        {
            // force the Notify event to invoke...
            if (_TriplePreviewProgress != null)
                _TriplePreviewProgress(sender, e);
        }
    }
}
