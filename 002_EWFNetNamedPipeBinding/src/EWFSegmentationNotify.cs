using System;
using libavewfsave;

namespace EWF.NetNamedPipeBinding
{
    /// <summary>
    /// Hands what EWFSegmentationService receives to the host. The service sets FileID, POSITION,
    /// T3P, IsProgress and Progress first; setting libavewfsaveData last raises
    /// LibavewfsaveDataChanged with this instance as the sender. A progress message carries no
    /// data (null) and IsProgress true.
    /// </summary>
    public class EWFSegmentationNotify
    {
        private static readonly EWFSegmentationNotify _Instance = new EWFSegmentationNotify();
        public static EWFSegmentationNotify Instance { get { return _Instance; } }

        public event EventHandler LibavewfsaveDataChanged;

        public int FileID { get; set; }
        public int POSITION { get; set; }
        public int Progress { get; set; }
        public bool T3P { get; set; }
        public bool IsProgress { get; set; }

        private libaveventhandler _libavewfsaveData;
        public libaveventhandler libavewfsaveData
        {
            get { return _libavewfsaveData; }
            set
            {
                _libavewfsaveData = value;
                EventHandler handler = LibavewfsaveDataChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
        }
    }
}
