using System.Runtime.ExceptionServices;
using libavewfsave;

namespace Forensic_Video_Report
{
    /// <summary>
    /// Content segmentation (scene and shot detection) of one video, run by libavewfSeg.exe in
    /// mode 4. EWFQueue runs these one at a time, in their own queue.
    /// </summary>
    public class CSWorkItem : WorkItem
    {
        private string _filename = "";
        private cTVSParameter _TVSParameter;

        public CSWorkItem(string Name, int ThisFileID, cTVSParameter TVSParameter)
        {
            _filename = Name; //filename with path...
            this.ID = ThisFileID;
            _TVSParameter = TVSParameter;
        }

        /// <summary>
        /// Mode 4 is followed by the scene, shot and sub-shot sensitivities and the TVS mode, in
        /// the order the segmenter reads them; the detection switches are fixed there.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Perform()
        {
            RunSegmenter(_filename, 4 + " " + _TVSParameter.sceneDetectionSensitivity + " " + _TVSParameter.shotDetectionSensitivity + " " + _TVSParameter.subShotDetectionSensitivity + " " + _TVSParameter.tvsMode);
        }
    }
}
