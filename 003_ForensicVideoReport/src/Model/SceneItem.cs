using System;
using System.Drawing;

namespace Forensic_Video_Report.Model
{
    /// <summary>
    /// One scene of a video as clDatabase stores it: begin and end time, the number of frames and
    /// a thumbnail. The times are kept as DateTime counted from DateTime.MinValue, so a scene at
    /// 75.5 s begins at 00:01:15.5 on day one.
    /// </summary>
    public class SceneItem : IDisposable
    {
        private Bitmap _SceneFrame;

        public SceneItem(int VideoID, int SceneID, DateTime TimeStampBegin, DateTime TimeStampEnd, Bitmap SceneFrame)
        {
            this.VideoID = VideoID;
            this.SceneID = SceneID;
            this.TimeStampBegin = TimeStampBegin;
            this.TimeStampEnd = TimeStampEnd;
            _SceneFrame = SceneFrame;
            FramesTotal = 1;
        }

        public int VideoID { get; set; }
        public int SceneID { get; set; }
        public string SceneName { get; set; }
        public DateTime TimeStampBegin { get; set; }
        public DateTime TimeStampEnd { get; set; }
        public int FramesTotal { get; set; }

        /// <summary>
        /// The thumbnail written into scenerecord.sceneframe.
        /// </summary>
        public Bitmap bSceneFrame
        {
            get { return _SceneFrame; }
            set { _SceneFrame = value; }
        }

        public void Dispose()
        {
            if (_SceneFrame != null)
                _SceneFrame.Dispose();
        }
    }
}
