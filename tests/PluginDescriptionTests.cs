/*
 * Round-trips frame-averaging plug-in settings through PluginDetails.Serialize and
 * PluginDescriptionLongString, and compares the resulting log text, once with every option set and
 * once with defaults.
 */
using PluginDescriptionModule;
using Xunit;

namespace ForensicVideoReport.Tests
{
    public class PluginDescriptionTests
    {
        // The plug-in serialises its settings into the snapshot's plugindescription; the main
        // program's report turns the stored text back into the log line.
        [Fact]
        public void AveragedSnapshotWithCropAndClaheReadsBack()
        {
            PluginDetails pd = new PluginDetails();
            pd._PluginTypeEnumerator = PluginDetails.PluginType.FAPlugin;
            pd._FrameaveragingPlugin = new FrameaveragingPlugin
            {
                Brightness = 12, Contrast = -5, Gamma = 150, Rotation = 90,
                x = 10, y = 20, w = 64, h = 48,
                isCLAHEActive = 1, CLAHEDens = 2.5, CLAHESize = 8,
                isAveraged = 1, AveragedFrames = 50
            };

            // Gamma is kept in hundredths, so 150 prints as 1.50. Lines are joined with CRLF, and
            // the last one has no line break.
            string text = PluginDetails.PluginDescriptionLongString(PluginDetails.Serialize(pd));

            Assert.Equal("Plug-in: frame averaging\r\n" +
                         "Averaged frames: 50\r\n" +
                         "Brightness: 12, Contrast: -5, Gamma: 1.50, Rotation: 90\r\n" +
                         "Crop: x 10, y 20, width 64, height 48\r\n" +
                         "CLAHE: on, density 2.5, size 8", text);
        }

        [Fact]
        public void SingleFrameWithoutCropOrClaheSaysSo()
        {
            PluginDetails pd = new PluginDetails();
            pd._PluginTypeEnumerator = PluginDetails.PluginType.FAPlugin;
            // isAveraged, w, h and isCLAHEActive stay at 0, which the text reports as none and
            // off, even though a CLAHE density and size are given.
            pd._FrameaveragingPlugin = new FrameaveragingPlugin { Gamma = 100, CLAHEDens = 20, CLAHESize = 8 };

            string text = PluginDetails.PluginDescriptionLongString(PluginDetails.Serialize(pd));

            Assert.Contains("Averaged frames: none (single frame)", text);
            Assert.Contains("Crop: none (full frame)", text);
            Assert.EndsWith("CLAHE: off", text);
        }
    }
}
