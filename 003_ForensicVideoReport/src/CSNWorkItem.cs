using System.Runtime.ExceptionServices;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Content segmentation with the Nablet detector, run by libavewfSeg.exe in mode 5.
    /// </summary>
    public class CSNWorkItem : WorkItem
    {
        private string _filename = "";
        private int _FrameLength;
        private int _MotionVector;
        private int _Sensitivity;

        public CSNWorkItem(string Name, int ThisFileID, int FrameLength, int MotionVector, int Sensitivity)
        {
            _filename = Name; //filename with path...
            this.ID = ThisFileID;
            _FrameLength = FrameLength;
            _MotionVector = MotionVector;
            _Sensitivity = Sensitivity;
        }

        /// <summary>
        /// Mode 5 is followed by frame length, motion vector and sensitivity, in the order the
        /// segmenter reads them.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Perform()
        {
            RunSegmenter(_filename, 5 + " " + _FrameLength + " " + _MotionVector + " " + _Sensitivity);
        }
    }
}
