using System;
using opencvewf;
using Xunit;

namespace ForensicVideoReport.Tests
{
    public class OpenCvClassesTests
    {
        /// <summary>
        /// Each class allocates its native block and GCHandle holders in its constructor, keeping
        /// their addresses in int-sized slots, and frees them in Dispose; under a 64-bit runtime
        /// that must neither fault nor free what was not allocated.
        /// </summary>
        [Fact]
        public void EveryClassConstructsAndReleases()
        {
            Action[] lifetimes =
            {
                () => { FrameAverager c = new FrameAverager(); c.Release(); c.Dispose(); },
                () => { MotionDetector c = new MotionDetector(); c.Release(); c.Dispose(); },
                () => { MotionDeblur c = new MotionDeblur(); c.Release(); c.Dispose(); },
                () => { ImageManipulator c = new ImageManipulator(); c.Release(); c.Dispose(); },
                () => { VideoStabilizer c = new VideoStabilizer(); c.Release(); c.Dispose(); },
                () => { SuperResoluter c = new SuperResoluter(); c.Release(); c.Dispose(); },
                () => { DeWarp c = new DeWarp(); c.Release(); c.Dispose(); },
                () => { SVM c = new SVM(); c.Release(); c.Dispose(); },
            };
            for (int round = 0; round < 3; round++)
                foreach (Action lifetime in lifetimes)
                    Assert.Null(Record.Exception(lifetime));
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
