/*
 * Builds a four-colour test video with the ffmpeg command line once per test class. The libavsave
 * segmenter then runs over it in percent, time, content and nablet modes, and each frame's number,
 * scene, time, centre colour and echoed ids are checked. LibavVideo owns the temporary directory
 * that other tests also write derived files into, and deletes it with its contents on disposal.
 * Segmenter collects frames and progress values into per-instance lists, which AssertFrames and
 * the missing-file test inspect. Other tests read duration and metadata and run the hidden-data
 * check on files with bytes appended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using libavewfsave;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// A 4 s, 10 fps, 160x120 video made with ffmpeg: one second each of red, green, blue and
    /// white, with title, comment, copyright and artist set.
    /// </summary>
    public class LibavVideo : IDisposable
    {
        public static readonly Color[] Colors = { Color.Red, Color.Lime, Color.Blue, Color.White };
        public readonly string Dir;
        public readonly string File;

        public LibavVideo()
        {
            Dir = Path.Combine(Path.GetTempPath(), "libavtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File = Path.Combine(Dir, "colors.avi");
            // Each colour becomes a one-second lavfi input at 10 fps, and the concat filter joins
            // the four into 40 frames of red, lime, blue and white.
            string inputs = string.Concat(new[] { "red", "lime", "blue", "white" }.Select(c => " -f lavfi -i color=c=" + c + ":s=160x120:r=10:d=1"));
            FFmpeg("-v error" + inputs + " -filter_complex \"[0][1][2][3]concat=n=4:v=1:a=0\" -c:v mpeg4 -q:v 2"
                + " -metadata title=\"Case 17\" -metadata comment=\"Camera 2\" -metadata copyright=\"Police\" -metadata artist=\"Officer A\" \"" + File + "\"");
        }

        public static void FFmpeg(string args)
        {
            // -y lets ffmpeg overwrite an existing output, and a non-zero exit code fails the
            // calling test.
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-y " + args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>Which of the four colours the centre of the frame shows.</summary>
        public static int ColorIndex(Image image)
        {
            // Picks the palette entry with the smallest summed channel difference from the centre
            // pixel, so codec noise is tolerated. For example, a decoded (250,10,5) is 20 from red
            // and 500 from lime, which gives index 0.
            Color c = ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
            return Enumerable.Range(0, Colors.Length).OrderBy(i =>
                Math.Abs(Colors[i].R - c.R) + Math.Abs(Colors[i].G - c.G) + Math.Abs(Colors[i].B - c.B)).First();
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    public class LibavSaveTests : IClassFixture<LibavVideo>
    {
        private readonly LibavVideo _video;
        private readonly List<libaveventhandler> _frames = new List<libaveventhandler>();
        private readonly List<int> _progress = new List<int>();

        public LibavSaveTests(LibavVideo video)
        {
            _video = video;
        }

        private libavsave Segmenter()
        {
            libavsave lib = new libavsave(true);
            lib.NewVideoBitmap += (s, e) => _frames.Add((libaveventhandler)s);
            lib.ProgressUpdate += (s, e) => _progress.Add(((libaveventhandler)s).Progress);
            return lib;
        }

        private void AssertFrames(double[] seconds, int[] colours, int[] scenes)
        {
            // Frame numbers must run 1, 2, 3 in emission order. Positions are offsets from
            // DateTime tick zero, rounded to milliseconds before comparing.
            Assert.Equal(Enumerable.Range(1, seconds.Length), _frames.Select(f => f.frameno));
            Assert.Equal(scenes, _frames.Select(f => f.sceneno));
            Assert.Equal(seconds, _frames.Select(f => Math.Round((f.position - new DateTime(0)).TotalSeconds, 3)));
            Assert.Equal(colours, _frames.Select(f => LibavVideo.ColorIndex(f.Frame)));
            Assert.All(_frames, f =>
            {
                // 7 and 3 are the ids every test passes in, and each frame must carry them back.
                Assert.Equal(7, f.FileID);
                Assert.Equal(3, f.POSITIONID);
                Assert.Equal(new Size(160, 120), f.Frame.Size);
            });
            Assert.Equal(0, _progress.First());
            Assert.Equal(100, _progress.Last());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public unsafe void PercentModeGivesAFrameAtEachPercentage(int noSeek)
        {
            // The list ExecuteSegmenterTPX builds for 4 segments.
            int[] percents = { 0, 25, 50, 75, -1 };
            // fixed pins the array so the segmenter can read it through a raw pointer, and the
            // list ends in -1, as every list passed here does. Since 25 percent of 4 s is 1.0 s,
            // that frame is lime. Progress comes once per percentage and then once as 100.
            using (libavsave lib = Segmenter())
            fixed (int* p = percents)
                lib.GetPercentSegmentFrames(_video.File, 7, 3, 4000, p, noSeek);
            AssertFrames(new[] { 0.0, 1.0, 2.0, 3.0 }, new[] { 0, 1, 2, 3 }, new[] { 0, 1, 2, 3 });
            Assert.Equal(new[] { 0, 25, 50, 75, 100 }, _progress);
        }

        [Fact]
        public void TimeModeGivesAFrameEveryInterval()
        {
            // An interval of 2 on the 4 s video yields frames at 0 and 2 s, red and blue, numbered
            // as scenes 0 and 1.
            Segmenter().GetTimeSegmentFrames(_video.File, 7, 3, 4000, 2, 0, 0);
            AssertFrames(new[] { 0.0, 2.0 }, new[] { 0, 2 }, new[] { 0, 1 });
        }

        [Fact]
        public void ContentModeGivesAFrameAtEachSceneStart()
        {
            cTVSParameter param = new cTVSParameter { detectScenes = true, sceneDetectionSensitivity = 70, tvsMode = 3 };
            Segmenter().GetContentSegmentFrames(_video.File, 7, 3, 4000, param, 0, 0);
            AssertFrames(new[] { 0.0, 1.0, 2.0, 3.0 }, new[] { 0, 1, 2, 3 }, new[] { 0, 1, 2, 3 });
        }

        [Fact]
        public void NabletModeDropsScenesShorterThanTheFrameLength()
        {
            // Only two frames are expected here, at 0 and 2 s, even though the colour changes
            // every second.
            Segmenter().GetContentNabletSegmentFrames(_video.File, _video.Dir, 7, 3, 4000, 15, 0, 70, 0, 0);
            AssertFrames(new[] { 0.0, 2.0 }, new[] { 0, 2 }, new[] { 0, 1 });
        }

        [Fact]
        public void DurationAndMetaDataAreTheFilesOwn()
        {
            libavsave lib = new libavsave();
            Assert.Equal(4.0, lib.GetDuration(_video.File), 2);
            lib.GetMetaData(_video.File, 7, 3);
            Assert.Equal("Case 17", lib.GetMetaTitle());
            Assert.Equal("Camera 2", lib.GetMetaComment());
            Assert.Equal("Police", lib.GetMetaCopyright());
            Assert.Equal("Officer A", lib.GetMetaAuthor());
        }

        [Fact]
        public unsafe void AMissingFileFailsWithoutEvents()
        {
            string missing = Path.Combine(_video.Dir, "missing.avi");
            // A missing file gives -1 from GetDuration but an IOException from the other calls,
            // and none of them may raise a frame or progress event.
            Assert.Equal(-1, new libavsave().GetDuration(missing));
            Assert.Throws<IOException>(() => new libavsave().GetMetaData(missing, 7, 3));
            int[] percents = { 0, 50, -1 };
            fixed (int* p = percents)
            {
                // A fixed local cannot be captured by a lambda, so the pointer is first copied
                // into an ordinary local.
                int* q = p;
                Assert.Throws<IOException>(() => Segmenter().GetPercentSegmentFrames(missing, 7, 3, 4000, q, 0));
            }
            Assert.Throws<IOException>(() => Segmenter().GetTimeSegmentFrames(missing, 7, 3, 4000, 1, 0, 0));
            Assert.Empty(_frames);
            Assert.Empty(_progress);
        }

        [Fact]
        public void AntiSteganoCheckFindsRandomDataTheContainerDoesNotAccountFor()
        {
            libavsave lib = new libavsave(true);
            Assert.Equal("", lib.CheckAntiSteganoCrypt(_video.File, 7, 3));

            // The 128 KiB come from a fixed seed, so every run appends the same bytes.
            byte[] hidden = new byte[128 * 1024];
            new Random(5).NextBytes(hidden);

            string avi = Path.Combine(_video.Dir, "appended.avi");
            System.IO.File.Copy(_video.File, avi, true);
            long aviLength = new FileInfo(avi).Length;
            using (FileStream fs = new FileStream(avi, FileMode.Append))
                fs.Write(hidden, 0, hidden.Length);
            // The check reports the offset where the unaccounted bytes begin, here the original
            // file length, and their count, joined by CRLF. The untouched file gives an empty
            // string.
            Assert.Equal(aviLength + "\r\n" + hidden.Length, lib.CheckAntiSteganoCrypt(avi, 7, 3));

            // A second media data box that no sample table points into.
            string mp4 = Path.Combine(_video.Dir, "hidden.mp4");
            // Remuxing with -c copy puts the same streams into an MP4 container without
            // re-encoding them.
            LibavVideo.FFmpeg("-v error -i \"" + _video.File + "\" -c copy \"" + mp4 + "\"");
            Assert.Equal("", lib.CheckAntiSteganoCrypt(mp4, 7, 3));
            long mp4Length = new FileInfo(mp4).Length;
            using (FileStream fs = new FileStream(mp4, FileMode.Append))
            {
                // An MP4 box header is a 4-byte big-endian size that includes the 8 header bytes,
                // followed by the type. Here 131072 + 8 = 131080 is written as 00 02 00 08, then
                // 'mdat'.
                int size = hidden.Length + 8;
                fs.Write(new byte[] { (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size, (byte)'m', (byte)'d', (byte)'a', (byte)'t' }, 0, 8);
                fs.Write(hidden, 0, hidden.Length);
            }
            // The hidden bytes start after that 8-byte header, hence the offset mp4Length + 8.
            Assert.Equal((mp4Length + 8) + "\r\n" + hidden.Length, lib.CheckAntiSteganoCrypt(mp4, 7, 3));
        }
    }
}
