/*
 * Builds case files in code, renders their PDF reports through ThreadWorkItemReport, and reads the
 * PDFs back with the pdftotext and pdfimages tools. Both test classes share the static Run,
 * MakeReport and Images helpers. ReportTests stores hand-made coloured frames and checks the case
 * number, file name, scenes, times, codec, plug-in log and picture count. SegmentedReportTests
 * instead passes segmenter output through EWFSegmentationService and its notify event into the
 * case database before reporting. Each constructor calls WpfOnMono.Install.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Data;
using System.Linq;
using Forensic_Video_Report;
using Forensic_Video_Report.DataAccess;
using Forensic_Video_Report.Model;
using EWF.NetNamedPipeBinding;
using libavewfsave;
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

        internal static string Run(string program, string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a child that fills the
                // pipe buffer cannot leave both processes waiting on each other.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        private string MakeReport(clDatabase db, int videoId, bool reportShort, bool logInfo)
        {
            return MakeReport(db, videoId, reportShort, logInfo, _video.Dir);
        }

        internal static string MakeReport(clDatabase db, int videoId, bool reportShort, bool logInfo, string dir)
        {
            // A GUID file name keeps every report apart in the shared fixture directory.
            string pdf = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".pdf");
            int progress = 0;
            // The constructor takes the database by ref, hence the parameter here. The callback
            // keeps the latest ReportProgress, and because Perform is called directly, a final 100
            // means the report was completed before MakeReport returns.
            ThreadWorkItemReport report = new ThreadWorkItemReport(videoId, pdf, !Reg.AlwaysRegistered(), logInfo, false, true, false, true,
                true, "Standard", reportShort, 3, ref db, (s, e) => progress = ((ThreadWorkItemReport)s).ReportProgress);
            report.Perform();
            Assert.Equal(100, progress);
            return pdf;
        }

        internal static int Images(string pdf)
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

            // This asks for the full report with log information: the short flag is false and the
            // log flag is true.
            string pdf = MakeReport(db, video.Id, false, true);
            string text = Run("pdftotext", "\"" + pdf + "\" -");

            Assert.Contains("CASE-4711", text);
            Assert.Contains("parking lot.avi", text);
            // Scene numbers 0 and 1 given to AddFrame appear in the text as Scene 1 and Scene 2.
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
            // There is one picture per stored frame: four frames, four images.
            Assert.Equal(4, Images(pdf));
        }

        [Fact]
        public void ShortReport_ShowsTheThreeOverviewPictures()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-0815");
            VideoItem video = CaseBuilder.AddVideo(db, _video.File);
            CaseBuilder.AddFrame(db, video.Id, 0, 0.5, Color.Red);

            // The short report shows three overview pictures instead of the single stored frame,
            // so that frame's 0.5 s time is absent.
            string pdf = MakeReport(db, video.Id, true, false);
            string text = Run("pdftotext", "\"" + pdf + "\" -");

            Assert.Contains("CASE-0815", text);
            Assert.Contains("3 frames are written to the report", text);
            Assert.DoesNotContain("00:00:00.500", text);
            Assert.Equal(3, Images(pdf));
        }
    }

    /// <summary>
    /// The segmenter's path below the pipe: libavsave segments as libavewfSeg calls it (triple,
    /// then percent), each frame goes to EWFSegmentationService as libavewfSeg sends it, and the
    /// notify event's frame is stored as TripleNewBitmap and SegmentationNewBitmap store it. The
    /// report then prints those frames.
    /// </summary>
    public class SegmentedReportTests : IClassFixture<LibavVideo>
    {
        private readonly LibavVideo _video;

        public SegmentedReportTests(LibavVideo video)
        {
            _video = video;
            WpfOnMono.Install();
        }

        /// <summary>
        /// Wires the segmenter's frames to EWFSegmentationService, whose notify event calls store.
        /// store writes triple frames 1 to 3 into the video row's thumbnail slots and every other
        /// frame into the case as a scene frame. The handler is removed in finally, so the second
        /// Segment call does not have two handlers storing each frame.
        /// </summary>
        private static unsafe void Segment(clDatabase db, VideoItem video, bool triple, int[] percents)
        {
            libavsave segmenter = new libavsave(true);
            segmenter.NewVideoBitmap += (s, e) => new EWFSegmentationService().LibavewfsaveData(video.Id, video.Position, triple, false, (libaveventhandler)s, 0);
            EventHandler store = (s, e) =>
            {
                EWFSegmentationNotify n = (EWFSegmentationNotify)s;
                libaveventhandler f = n.libavewfsaveData;
                if (n.T3P)
                {
                    // The bare item carries the id plus the one thumbnail and time that
                    // UpdateVideoDB_Thumbs writes for this frame number.
                    VideoItem item = new VideoItem(f.FileID, 0, "...");
                    if (f.frameno == 1) { item.bTripleThumb1 = f.Frame; item.longTripleDuration1 = f.position; }
                    if (f.frameno == 2) { item.bTripleThumb2 = f.Frame; item.longTripleDuration2 = f.position; }
                    if (f.frameno == 3) { item.bTripleThumb3 = f.Frame; item.longTripleDuration3 = f.position; }
                    Assert.True(db.UpdateVideoDB_Thumbs(item, f.frameno));
                }
                else
                    CaseBuilder.AddFrame(db, f.FileID, f.sceneno, f.position, (Bitmap)f.Frame);
            };
            EWFSegmentationNotify.Instance.LibavewfsaveDataChanged += store;
            try
            {
                fixed (int* p = percents)
                    segmenter.GetPercentSegmentFrames(video.FullName, video.Id, video.Position, 4000, p, 0);
            }
            finally
            {
                EWFSegmentationNotify.Instance.LibavewfsaveDataChanged -= store;
            }
        }

        [Fact]
        public void SegmentedVideo_TripleAndPercentFrames_ReachTheCaseFileAndTheReport()
        {
            clDatabase db = CaseBuilder.NewCase("CASE-2024");
            VideoItem video = CaseBuilder.AddVideo(db, _video.File);
            // Triple frames at 10, 50 and 90 percent of 4 s fall at 0.4, 2.0 and 3.6 s, and the
            // last one is in the white second, colour index 3. The percent run then stores four
            // scene frames at 0, 1, 2 and 3 s.
            Segment(db, video, true, new[] { 10, 50, 90, -1 });
            Segment(db, video, false, new[] { 0, 25, 50, 75, -1 });

            DataTable videoTable = null;
            Assert.True(db.ReadCurrentVideoDB(ref videoTable, video.Id));
            Assert.Equal("00:00:00.400 00:00:02.000 00:00:03.600", string.Join(" ", videoTable.Rows[0]["TripleDuration1"], videoTable.Rows[0]["TripleDuration2"], videoTable.Rows[0]["TripleDuration3"]));
            using (Image triple3 = Image.FromStream(new MemoryStream((byte[])videoTable.Rows[0]["Triple3"])))
                Assert.Equal(3, LibavVideo.ColorIndex(triple3));

            string pdf = ReportTests.MakeReport(db, video.Id, false, false, _video.Dir);
            string text = ReportTests.Run("pdftotext", "\"" + pdf + "\" -");
            Assert.Contains("CASE-2024", text);
            Assert.Contains("colors.avi", text);
            foreach (string scene in new[] { "Scene 1", "Scene 2", "Scene 3", "Scene 4" })
                Assert.Contains(scene, text);
            foreach (string time in new[] { "00:00:00.000", "00:00:01.000", "00:00:02.000", "00:00:03.000" })
                Assert.Contains(time, text);
            // Four pictures are expected, matching the four scene frames stored by the percent
            // run.
            Assert.Equal(4, ReportTests.Images(pdf));
        }
    }
}
