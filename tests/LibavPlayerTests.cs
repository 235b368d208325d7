/*
 * Drives the libav player through one session on a worker thread. The handlers record every state,
 * the latest frame number and position, and a copy of each snapshot. The test waits on those
 * fields to pause, seek, step, snap, and then resume until the time runs out. It checks the whole
 * state sequence last, after the thread has been joined.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using libavewf;
using Xunit;

namespace ForensicVideoReport.Tests
{
    public class LibavPlayerTests : IClassFixture<LibavVideo>
    {
        private readonly LibavVideo _video;
        private readonly List<VideoStatus> _states = new List<VideoStatus>();
        /// <summary>
        /// These start at -1 so that no wait on the position or frame can pass before the first
        /// progress event arrives.
        /// </summary>
        private double _position = -1;
        private int _frameno = -1;
        private Bitmap _snap;

        public LibavPlayerTests(LibavVideo video)
        {
            _video = video;
        }

        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(10);
            }
        }

        private VideoStatus Last()
        {
            lock (_states)
                return _states.Count > 0 ? _states[_states.Count - 1] : VideoStatus.NONE;
        }

        [Fact]
        public void PlayerPlaysStepsSnapsReachesTheEndAndQuits()
        {
            libav player = new libav();
            player.VideoStateUpdate += (s, e) => { lock (_states) _states.Add((VideoStatus)s); };
            player.VideoProgressUpdate += (s, e) => { Current c = (Current)s; _frameno = c.frameno; _position = c.position; };
            player.VideoNewBitmap += (s, e) => _snap = new Bitmap((Bitmap)s);
            Thread thread = new Thread(() => player.libav_load_video(_video.File, IntPtr.Zero, 320, 240, 128, 4000));
            thread.Start();

            WaitFor(() => Last() == VideoStatus.PLAY && _position >= 0);
            player.libav_video_pause();
            Assert.Equal(VideoStatus.Paused, Last());
            // Seeking to 50 on the 4 s fixture lands at 2.0 s, and one step then gives frame 21.
            // The snapshot keeps the video's own 160x120 rather than the 320x240 passed to the
            // load call, and it shows colour index 2, the blue third second.
            player.libav_seek(50);
            WaitFor(() => _position == 2.0);
            player.libav_video_framepp();
            WaitFor(() => _frameno == 21);
            player.libav_video_snap();
            Assert.Equal(new Size(160, 120), _snap.Size);
            Assert.Equal(2, LibavVideo.ColorIndex(_snap));

            player.libav_seek(90);
            // Pausing a second time resumes play from 3.6 s, so the player runs to the end and
            // reports SDL_EVENT_TIME_UP.
            player.libav_video_pause();
            WaitFor(() => Last() == VideoStatus.SDL_EVENT_TIME_UP);
            Assert.True(_position >= 3.8);
            player.libav_video_stop();
            Assert.True(thread.Join(10000));
            player.Dispose();
            // A state whose integer value is 1 is printed as PLAY, whichever enum name ToString
            // would give it.
            Assert.Equal("SDL_EVENT_HELPPAGELOADED PLAY Paused PLAY SDL_EVENT_TIME_UP SDL_EVENT_QUIT",
                string.Join(" ", _states.ConvertAll(s => (int)s == 1 ? "PLAY" : s.ToString())));
        }
    }
}
