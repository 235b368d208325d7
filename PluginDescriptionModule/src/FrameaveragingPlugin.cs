using System;

namespace PluginDescriptionModule
{
    /// <summary>
    /// The settings of the frame-averaging plug-in at the moment of a snapshot.
    /// </summary>
    public class FrameaveragingPlugin
    {
        public int Brightness;
        public int Contrast;
        public int Gamma; // hundredths: 100 is 1.00
        public int Rotation;

        // Crop rectangle used for the average; all zero when no crop was active.
        public int x;
        public int y;
        public int w;
        public int h;

        public int isCLAHEActive;
        public double CLAHEDens;
        public int CLAHESize;

        // 1 when the snapshot is the averaged image, 0 for a single frame.
        public int isAveraged;
        public int AveragedFrames;
    }
}
