using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using opencvewf;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// A 4 s, 10 fps, 160x120 test pattern made with ffmpeg, and its 40 frames decoded by ffmpeg
    /// to BGR bytes as the expected pixels.
    /// </summary>
    public class FrameAveragerVideo : IDisposable
    {
        public const int W = 160, H = 120;
        public readonly string Dir;
        public readonly string File;
        public readonly string BadFile;
        public readonly List<byte[]> Frames = new List<byte[]>();

        public FrameAveragerVideo()
        {
            Dir = Path.Combine(Path.GetTempPath(), "fatest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File = Path.Combine(Dir, "pattern.avi");
            string raw = Path.Combine(Dir, "pattern.bgr");
            LibavVideo.FFmpeg("-v error -f lavfi -i testsrc=duration=4:size=160x120:rate=10 -c:v mpeg4 -q:v 2 \"" + File + "\"");
            LibavVideo.FFmpeg("-v error -i \"" + File + "\" -f rawvideo -pix_fmt bgr24 \"" + raw + "\"");
            byte[] all = System.IO.File.ReadAllBytes(raw);
            for (int i = 0; i < all.Length / (W * H * 3); i++)
            {
                byte[] frame = new byte[W * H * 3];
                Buffer.BlockCopy(all, i * frame.Length, frame, 0, frame.Length);
                Frames.Add(frame);
            }
            BadFile = Path.Combine(Dir, "broken.avi");
            System.IO.File.WriteAllText(BadFile, "this is not a video");
        }

        /// <summary>A bitmap's pixels as B, G, R bytes, row after row.</summary>
        public static byte[] Pixels(Bitmap bmp)
        {
            byte[] pixels = new byte[bmp.Width * bmp.Height * 3];
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < bmp.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * bmp.Width * 3, bmp.Width * 3);
            bmp.UnlockBits(data);
            return pixels;
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    public class FrameAveragerTests : IClassFixture<FrameAveragerVideo>
    {
        private readonly FrameAveragerVideo _video;
        private readonly List<byte[]> _raw = new List<byte[]>();
        private readonly List<Bitmap> _filtered = new List<Bitmap>();
        // Progress, ProgressMax, duration and currentposition as each event gave them.
        private readonly List<int[]> _events = new List<int[]>();
        private int _brightness, _rotation, _deinterlace, _crop, _x, _y, _w, _h;

        public FrameAveragerTests(FrameAveragerVideo video)
        {
            _video = video;
        }

        /// <summary>
        /// Opened as the FenreVik view model does: parameters, FrameAveragerInit, GetThumb(0). Its
        /// ThumbFrameUpdated handler, like the view model's, sends an unfiltered frame back through
        /// FrameAveragerSetParameter and FilterThumb and keeps the filtered one.
        /// </summary>
        private FrameAverager Open()
        {
            FrameAverager fa = new FrameAverager();
            fa.ThumbFrameUpdated += (s, e) =>
            {
                opencveventhandler h = (opencveventhandler)s;
                _events.Add(new[] { h.Progress, h.ProgressMax, h.duration, h.currentposition });
                if (h.Filter == false)
                {
                    _raw.Add(FrameAveragerVideo.Pixels(h.ThumbFrame));
                    SetParameter(fa);
                    fa.FilterThumb();
                }
                else
                {
                    _filtered.Add(h.ThumbFrame);
                }
            };
            SetParameter(fa);
            fa.FrameAveragerInit(_video.File, 0);
            fa.GetThumb(0);
            return fa;
        }

        private void SetParameter(FrameAverager fa)
        {
            fa.FrameAveragerSetParameter(_brightness, 0, 100, _rotation, _deinterlace, 0, _crop, _x, _y, _w, _h);
        }

        private byte[] LastFiltered()
        {
            return FrameAveragerVideo.Pixels(_filtered[_filtered.Count - 1]);
        }

        [Fact]
        public void OpensTheVideoGivesAThumbnailAndStepsFrames()
        {
            using (FrameAverager fa = Open())
            {
                Assert.Equal(10, fa.GetFPS());
                Assert.Equal(_video.Frames[0], _raw[0]);
                Assert.Equal(_video.Frames[0], LastFiltered());
                Assert.Equal(new[] { 0, 40, 4000, 0 }, _events[1]);

                fa.NextThumb();
                fa.NextThumb();
                Assert.Equal(_video.Frames[2], _raw[2]);
                Assert.Equal(new[] { 2, 40, 4000, 200 }, _events[5]);

                // A click at 50% of the bar.
                fa.GetThumb(50);
                Assert.Equal(_video.Frames[20], _raw[3]);
                Assert.Equal(20, _events[7][0]);
                fa.Release();
            }
        }

        [Fact]
        public void AtTheEndNextThumbGivesTheLastFrameAgain()
        {
            using (FrameAverager fa = Open())
            {
                // Played to the end and on, as the view model's timer asks: 39 steps reach the
                // last frame, and each step after it gives that frame again, raw and filtered.
                for (int i = 0; i < 42; i++)
                    fa.NextThumb();
                Assert.Equal(43, _raw.Count);
                Assert.Equal(43, _filtered.Count);
                Assert.Equal(_video.Frames[39], _raw[39]);
                Assert.Equal(_video.Frames[39], _raw[42]);
                Assert.Equal(new[] { 39, 40, 4000, 3900 }, _events[_events.Count - 1]);
                fa.Release();
            }
        }

        [Fact]
        public void FiltersChangeThePixels()
        {
            using (FrameAverager fa = Open())
            {
                byte[] frame = _video.Frames[0];
                _brightness = 50;
                _crop = 1;
                _x = 30; _y = 20; _w = 40; _h = 25;
                SetParameter(fa);
                fa.FilterThumb();
                Bitmap bright = _filtered[_filtered.Count - 1];
                Assert.Equal(new Size(40, 25), bright.Size);
                byte[] pixels = FrameAveragerVideo.Pixels(bright);
                for (int y = 0; y < 25; y++)
                    for (int i = 0; i < 40 * 3; i++)
                        Assert.Equal(Math.Min(255, frame[((20 + y) * FrameAveragerVideo.W + 30) * 3 + i] + 50), pixels[y * 40 * 3 + i]);

                // Turned half way round, whole frame: a pixel comes from the opposite side.
                _brightness = 0;
                _crop = 0;
                _rotation = 180;
                SetParameter(fa);
                fa.FilterThumb();
                byte[] turned = LastFiltered();
                int from = ((FrameAveragerVideo.H - 10) * FrameAveragerVideo.W + FrameAveragerVideo.W - 15) * 3;
                int to = (10 * FrameAveragerVideo.W + 15) * 3;
                Assert.Equal(new[] { frame[from], frame[from + 1], frame[from + 2] }, new[] { turned[to], turned[to + 1], turned[to + 2] });
                Assert.NotEqual(frame, turned);

                // Deinterlaced: each odd line repeats the even line above it.
                _rotation = 0;
                _deinterlace = 1;
                SetParameter(fa);
                fa.FilterThumb();
                byte[] field = LastFiltered();
                int row = FrameAveragerVideo.W * 3;
                for (int y = 0; y < FrameAveragerVideo.H; y++)
                    Assert.Equal(new ArraySegment<byte>(frame, (y & ~1) * row, row), new ArraySegment<byte>(field, y * row, row));

                // CLAHE, as the view model turns it on with its default density and tile count.
                _deinterlace = 0;
                SetParameter(fa);
                fa.FrameAveragerSetCLAHEParameter(1, 20, 8);
                fa.FilterThumb();
                byte[] equalised = LastFiltered();
                Assert.Equal(frame.Length, equalised.Length);
                Assert.NotEqual(frame, equalised);
            }
        }

        [Fact]
        public void AveragingGivesTheMeanOverTheCrop()
        {
            using (FrameAverager fa = Open())
            {
                List<int[]> progress = new List<int[]>();
                List<Bitmap> averages = new List<Bitmap>();
                fa.AverageFrameUpdated += (s, e) =>
                {
                    opencveventhandler h = (opencveventhandler)s;
                    progress.Add(new[] { h.ScanProgress, h.ScanProgressMax });
                    averages.Add(h.ThumbFrame);
                };

                // 5 frames from 25% (frame 10), cropped; then the whole 25%..50% range (frames 10 to 20).
                fa.AverageThumb(5, 25, 100, 10, 20, 40, 30);
                Assert.Equal(5, averages.Count);
                Assert.Equal(new[] { 1, 5 }, progress[0]);
                Assert.Equal(new[] { 5, 5 }, progress[4]);
                AssertMean(averages[4], 10, 5, 10, 20, 40, 30);

                fa.AverageThumb(0, 25, 50, 0, 0, 0, 0);
                Assert.Equal(5 + 11, averages.Count);
                AssertMean(averages[15], 10, 11, 0, 0, FrameAveragerVideo.W, FrameAveragerVideo.H);
            }
        }

        private void AssertMean(Bitmap average, int first, int count, int x, int y, int w, int h)
        {
            Assert.Equal(new Size(w, h), average.Size);
            byte[] pixels = FrameAveragerVideo.Pixels(average);
            for (int row = 0; row < h; row++)
            {
                for (int i = 0; i < w * 3; i++)
                {
                    double sum = 0;
                    for (int f = first; f < first + count; f++)
                        sum += _video.Frames[f][((y + row) * FrameAveragerVideo.W + x) * 3 + i];
                    Assert.True(Math.Abs(sum / count - pixels[row * w * 3 + i]) <= 0.5, "pixel " + row + "," + i);
                }
            }
        }

        [Fact]
        public void ABadFileFailsToOpen()
        {
            using (FrameAverager fa = new FrameAverager())
            {
                fa.ThumbFrameUpdated += (s, e) => _events.Add(new int[0]);
                IOException e1 = Assert.Throws<IOException>(() => fa.FrameAveragerInit(_video.BadFile, 0));
                Assert.Contains("broken.avi", e1.Message);
                // No frame rate was read, so the view model's timer gets the 30 fps default.
                Assert.Equal(30, fa.GetFPS());
                Assert.Throws<InvalidOperationException>(() => fa.GetThumb(0));
                Assert.Empty(_events);
                fa.Release();
            }
        }
    }
}
