using System;
using System.Drawing;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// One frame of a scene as clDatabase stores it. FrameID is only a wish: InsertFrame_Frame
    /// raises it above the IDs the video already holds.
    /// </summary>
    public class FrameItem : IDisposable
    {
        private Bitmap _Frame;

        public FrameItem(int VideoID, int FrameID, int SceneID, DateTime TimeStamp, int Position, Bitmap Frame, string PluginDescription)
        {
            this.VideoID = VideoID;
            this.FrameID = FrameID;
            this.SceneID = SceneID;
            this.TimeStamp = TimeStamp;
            this.Position = Position;
            _Frame = Frame;
            this.PluginDescription = PluginDescription;
        }

        public int VideoID { get; set; }
        public int FrameID { get; set; }
        public int SceneID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// The description a plug-in sent with a snapshot; stored in framerecord.Comment, empty
        /// for frames of the segmenter.
        /// </summary>
        public string PluginDescription { get; set; }

        public Bitmap bFrame
        {
            get { return _Frame; }
            set { _Frame = value; }
        }

        public void Dispose()
        {
            if (_Frame != null)
                _Frame.Dispose();
        }
    }
}
