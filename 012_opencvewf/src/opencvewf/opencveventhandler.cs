using System;
using System.Drawing;

namespace opencvewf
{
    /// <summary>
    /// Sender of every opencvewf event. The native half fills the fields for the current call
    /// before it raises the event, and the handlers read them from the sender: the frame just made
    /// (ThumbFrame, or StabilizedFrame for the stabilizer), whether it has been filtered yet, the
    /// play position and the scan and save progress.
    /// </summary>
    public class opencveventhandler
    {
        /// <summary>False for a frame as decoded, true once the filters have been applied.</summary>
        public bool Filter;
        public Bitmap ThumbFrame;
        public Bitmap StabilizedFrame;
        /// <summary>Index of the frame shown, out of ProgressMax frames.</summary>
        public int Progress;
        public int ProgressMax;
        /// <summary>Length of the video in milliseconds.</summary>
        public int duration;
        /// <summary>Position of the frame shown, in milliseconds.</summary>
        public int currentposition;
        /// <summary>Position of the frame in which motion was found, in milliseconds.</summary>
        public int currentmotionposition;
        public int ScanProgress;
        public int ScanProgressMax;
        public int SaveProgress;
        public int SaveProgressMax;
    }
}
