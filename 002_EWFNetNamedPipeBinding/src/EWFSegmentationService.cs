/*
 * A WCF service copies segmentation data for a video into the shared
 * EWFSegmentationNotify.Instance under a lock, then acknowledges with true.
 */
using System;
using System.ServiceModel;
using EWF.NetNamedPipeBinding;
using EWF.NetNamedPipeBinding.Interfaces;
using libavewfsave;

namespace EWF.NetNamedPipeBinding
{
    /// <summary>
    /// PerCall creates a new service object for each request, so instance fields could not
    /// coordinate concurrent calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class EWFSegmentationService : IEWFSegmentationService
    {
        /// <summary>
        /// Static, so every per-call instance locks the same object.
        /// </summary>
        private static readonly object notifyLock = new object();
        #region IEWFSegmentationService
        public bool LibavewfsaveData(int VideoID, int Position, bool T3P, bool IsProgress, libaveventhandler Libavewfsave, int Progress)
        {
            // Holding the lock keeps the six writes together, so two concurrent calls cannot
            // interleave fields from different videos.
            lock (notifyLock)
            {
                EWFSegmentationNotify.Instance.FileID = VideoID;
                EWFSegmentationNotify.Instance.POSITION = Position;
                EWFSegmentationNotify.Instance.T3P = T3P;
                EWFSegmentationNotify.Instance.IsProgress = IsProgress;
                EWFSegmentationNotify.Instance.Progress = Progress;
                EWFSegmentationNotify.Instance.libavewfsaveData = Libavewfsave;
            }
            return true;
        }
        #endregion
    }
}
