/*
 * Runs a segment job for one video file by starting libavewfSeg.exe from the application folder
 * and waiting until it exits. It passes the exe mode 0, three percentages and a no-seek value. The
 * constructors store the path, ID and settings in fields that Perform later reads into the
 * argument string. The two private forwarders raise the public events only when a handler is
 * attached.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Runtime.ExceptionServices;
using System.Diagnostics;

namespace Forensic_Video_Report
{
    public class TPWorkItem : WorkItem
    {
        public event EventHandler _TriplePreviewProgress;
        public event EventHandler _TriplePreviewNewBitmap;

        private string _filename = "";
        /// <summary>
        /// The defaults 10, 50 and 80 apply only with the two-argument constructor; the other two
        /// constructors overwrite all three.
        /// </summary>
        private int _percent1 = 10;
        private int _percent2 = 50;
        private int _percent3 = 80;
        /// <summary>
        /// An int field left unset is 0, so the two-argument constructor sends 0 as the last
        /// argument.
        /// </summary>
        private int _NoSeek;

        public TPWorkItem(string Name, int ThisFileID)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
        }

        // Constructors... for UseExe mode ...
        public TPWorkItem(string Name, int ThisFileID, int Percent1, int Percent2, int Percent3, EventHandler TriplePreviewProgress, EventHandler TriplePreviewNewBitmap, int NoSeek)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            this._TriplePreviewNewBitmap = TriplePreviewNewBitmap;
            this._percent1 = Percent1;
            this._percent2 = Percent2;
            this._percent3 = Percent3;
            this._NoSeek = NoSeek;
            System.Threading.Thread.Sleep(10);
        }

        // Constructors... Internal Logic Mode
        public TPWorkItem(string Name, int ThisFileID, int Percent1, int Percent2, int Percent3, int NoSeek)
        {
            _filename = Name; //filename with path... 
            this.ID = ThisFileID;
            _percent1 = Percent1;
            _percent2 = Percent2;
            _percent3 = Percent3;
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
        /// Under .NET Framework this attribute lets the empty catch below also take corrupted-state
        /// exceptions, so Perform never passes any failure on to its caller.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Perform()
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = Application.StartupPath + @"\libavewfSeg.exe";
                // With file clip.mp4, ID 7 and default settings, the arguments read "clip.mp4" 7 D
                // P 0 10 50 80 0, where D and P are the Duration and POSITION values. The quotes
                // keep a path with spaces as one argument, and the fifth value, 0, is the mode.
                process.StartInfo.Arguments = " \"" + _filename + "\" " + ID + " " + Duration + " " + POSITION + " " + 0  + " " + _percent1 + " " + _percent2 + " " + _percent3 + " " + _NoSeek;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // This blocks the calling thread until the exe ends; the exit code is not read,
                // and a failure to start, such as a missing exe, ends in the empty catch.
                process.WaitForExit();
            }
            catch
            {
            }
        }

        void TPNewBitmap(object sender, EventArgs e)
        {
            // With no subscriber the event is null, so the call is skipped rather than throwing.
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
