using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Forensic_Video_Report;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.Model;
using PluginDescriptionModule;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// The PDF report of a case video, made by ThreadWorkItemReport as MakeReport queues it, read
    /// back with poppler's pdftotext and pdfimages. Nothing is registered, so it is the trial
    /// report.
    /// </summary>
    public class ReportTests : IClassFixture<CaseVideo>
    {
        private readonly CaseVideo _video;

        public ReportTests(CaseVideo video)
        {
            _video = video;
            WpfOnMono.Install();
        }

        private static string Run(string program, string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        private string MakeReport(clDatabase db, int videoId, bool reportShort, bool logInfo)
        {
            string pdf = Path.Combine(_video.Dir, Guid.NewGuid().ToString("N") + ".pdf");
            int progress = 0;
            ThreadWorkItemReport report = new ThreadWorkItemReport(videoId, pdf, !Reg.AlwaysRegistered(), logInfo, false, true, false, true,
                true, "Standard", reportShort, 3, ref db, (s, e) => progress = ((ThreadWorkItemReport)s).ReportProgress);
            report.Perform();
            Assert.Equal(100, progress);
            return pdf;
        }

        private static int Images(string pdf)
        {
            // pdfimages -list: two header lines, then one line per picture.
            return Run("pdfimages", "-list \"" + pdf + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length - 2;
        }

        [Fact]
        public void Report_OfACaseVideoWithFrames_HoldsCaseVideoAndFrames_AsTrialReport()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-4711");
            VideoItem video = CaseBuilder.AddVideo(db, _video.File);
            string description = PluginDetails.Serialize(new PluginDetails { _PluginTypeEnumerator = PluginDetails.PluginType.FAPlugin, _FrameaveragingPlugin = new FrameaveragingPlugin { isAveraged = 1, AveragedFrames = 7, Gamma = 100 } });
            CaseBuilder.AddFrame(db, video.Id, 0, 0.5, Color.Red);
            CaseBuilder.AddFrame(db, video.Id, 0, 1.5, Color.Green, description);
            CaseBuilder.AddFrame(db, video.Id, 1, 2.5, Color.Blue);
            CaseBuilder.AddFrame(db, video.Id, 1, 3.5, Color.White);

            string pdf = MakeReport(db, video.Id, false, true);
            string text = Run("pdftotext", "\"" + pdf + "\" -");

            Assert.Contains("CASE-4711", text);
            Assert.Contains("parking lot.avi", text);
            Assert.Contains("Scene 1", text);
            Assert.Contains("Scene 2", text);
            foreach (string time in new[] { "00:00:00.500", "00:00:01.500", "00:00:02.500", "00:00:03.500" })
                Assert.Contains(time, text);
            Assert.Contains("4 frames are written to the report", text);
            Assert.Contains("MPEG-4 Visual", text);
            // Frame 2 came from the frame averaging plug-in: the log appendix lists it.
            Assert.Contains("Forensic Log", text);
            Assert.Contains("Averaged frames: 7", text);
            Assert.Contains("Trial", text);
            Assert.Equal(4, Images(pdf));
        }

        [Fact]
        public void ShortReport_ShowsTheThreeOverviewPictures()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-0815");
            VideoItem video = CaseBuilder.AddVideo(db, _video.File);
            CaseBuilder.AddFrame(db, video.Id, 0, 0.5, Color.Red);

            string pdf = MakeReport(db, video.Id, true, false);
            string text = Run("pdftotext", "\"" + pdf + "\" -");

            Assert.Contains("CASE-0815", text);
            Assert.Contains("3 frames are written to the report", text);
            Assert.DoesNotContain("00:00:00.500", text);
            Assert.Equal(3, Images(pdf));
        }
    }
}
