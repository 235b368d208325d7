using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using libavewf;
using libavewfPlay;
using Xunit;

namespace ForensicVideoReport.Tests
{
    /// <summary>
    /// A 3 s, 10 fps, 64x48 grey video made with ffmpeg (lossless): frame N has the grey level N*8,
    /// so a snapshot tells which frame it holds.
    /// </summary>
    public class PlayerVideo : IDisposable
    {
        public readonly string Dir;
        public readonly string File;

        public PlayerVideo()
        {
            Dir = Path.Combine(Path.GetTempPath(), "playertest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File = Path.Combine(Dir, "ramp.avi");
            LibavVideo.FFmpeg("-v error -f lavfi -i \"color=c=black:s=64x48:r=10:d=3,format=gray,geq=lum='N*8'\" -c:v ffv1 \"" + File + "\"");
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The player's VideoPlayer and PlayerControlViewModel hold WPF types, which Mono does not
    /// have, so these tests drive libav the way VideoPlayer does: libav_load_video on its own
    /// thread with the arguments the player passes, handlers attached after the start, the state
    /// polled every 100 ms, and the senders cast as VideoPlayer casts them.
    /// </summary>
    public class PlayerTests : IClassFixture<PlayerVideo>
    {
        private readonly PlayerVideo _video;

        public PlayerTests(PlayerVideo video)
        {
            _video = video;
        }

        private class Player : IDisposable
        {
            public readonly libav Lib = new libav();
            public readonly List<VideoStatus> States = new List<VideoStatus>();
            public readonly Thread Thread;
            public volatile VideoStatus State = VideoStatus.NONE;
            public volatile Current Current;
            public Bitmap Snap;

            public Player(string file)
            {
                // As VideoPlayer.Load_n_Play: the view model's 320x240 size, volume 128, and the
                // duration the main program sends.
                Thread = new Thread(() => Lib.libav_load_video(file, IntPtr.Zero, 320, 240, 128, 3000));
                Thread.Start();
                Lib.VideoProgressUpdate += (s, e) => Current = (Current)s;
                Lib.VideoStateUpdate += (s, e) => { State = (VideoStatus)s; lock (States) States.Add((VideoStatus)s); };
                Lib.VideoNewBitmap += (s, e) => Snap = new Bitmap((Bitmap)s);
            }

            public void Dispose()
            {
                Lib.libav_video_stop();
                Thread.Join(5000);
                Lib.Dispose();
            }
        }

        /// <summary>Polls every 100 ms, as the player waits, for at most 10 s.</summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        private static int Grey(Bitmap bitmap)
        {
            return bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2).R;
        }

        private static Player Paused(string file)
        {
            Player p = new Player(file);
            Assert.True(WaitFor(() => p.Current != null), "no playing position came");
            p.Lib.libav_video_pause();
            Assert.True(WaitFor(() => p.State == VideoStatus.Paused));
            Thread.Sleep(200);
            return p;
        }

        [Fact]
        public void LoadAndPlay_TheLoadedStateStaysLongEnoughForThePlayersPoll()
        {
            using (Player p = new Player(_video.File))
            {
                // Load_n_Play polls every 100 ms until it sees SDL_EVENT_HELPPAGELOADED and only
                // then returns; a state that passes between two polls leaves the player waiting.
                Assert.True(WaitFor(() => p.State == VideoStatus.SDL_EVENT_HELPPAGELOADED), "the player never sees SDL_EVENT_HELPPAGELOADED at its 100 ms poll");
                Assert.True(WaitFor(() => p.State == VideoStatus.Playing && p.Current != null && p.Current.position >= 0.5));

                // What the view model shows: the progress bar (positionpercent), Duration and
                // "Frame N of M".
                Current c = p.Current;
                Assert.Equal((int)(c.position * 100 / c.duration), c.positionpercent);
                Assert.Equal(3.0, c.duration, 2);
                Assert.Equal(30, c.framescount);
                Assert.Equal(10, c.framespersecond);
            }
        }

        [Fact]
        public void FrameTenAndSnapshot_TheSnapshotIsTheFrameShownAtThePositionRecorded()
        {
            using (Player p = Paused(_video.File))
            {
                int start = p.Current.frameno;
                p.Lib.libav_video_frametenpp();
                Assert.True(WaitFor(() => p.Current.frameno == start + 10));
                Thread.Sleep(300);
                Assert.Equal(start + 10, p.Current.frameno);
                Assert.Equal(VideoStatus.Paused, p.State);

                // The view model stores the snapshot with the position read at that moment
                // (timeposition, seconds) and names the saved file after FrameNo.
                p.Lib.libav_video_snap();
                Assert.Equal(new Size(64, 48), p.Snap.Size);
                Assert.Equal((start + 10) * 8, Grey(p.Snap));
                Assert.Equal((start + 10) / 10.0, p.Current.position, 3);
            }
        }

        [Fact]
        public void VolumeAndMute_MuteTellsTheViewModelToRereadVolumeAndMute()
        {
            using (Player p = Paused(_video.File))
            {
                p.Lib.libav_set_volume(40);
                Assert.Equal(40, p.Lib.libav_get_volume());

                // The view model rereads the volume and the mute brushes on FullscreenChange.
                p.Lib.libav_video_mute();
                Assert.True(p.Lib.libav_video_ismute());
                lock (p.States)
                    Assert.Equal(VideoStatus.FullscreenChange, p.States[p.States.Count - 1]);
                p.Lib.libav_video_mute();
                Assert.False(p.Lib.libav_video_ismute());
                Assert.Equal(40, p.Lib.libav_get_volume());
            }
        }

        private class Workspace : WorkspaceViewModel
        {
        }

        [Fact]
        public void CloseCommand_AsksTheWindowToClose()
        {
            // The close button's command: HiddenWindow closes the player window on RequestClose
            // and the view model then hands the snapshot table back.
            Workspace workspace = new Workspace();
            int asked = 0;
            workspace.RequestClose += (s, e) => asked++;
            workspace.CloseCommand.Execute(null);
            Assert.Equal(1, asked);
        }
    }

    /// <summary>
    /// The main program starts the player through its plug-in entry, PluginlibavPlay, with the
    /// positional arguments the player reads with Convert.ToInt32/ToInt64.
    /// </summary>
    public class PlayerStartTests : IClassFixture<CaseVideo>
    {
        private readonly CaseVideo _video;

        public PlayerStartTests(CaseVideo video)
        {
            _video = video;
            WpfOnMono.Install();
        }

        [Fact]
        public void PlayerIsStartedWithTheDurationInWholeMilliseconds()
        {
            // At 29.97 fps MediaInfo gives this MPEG-TS file a fractional duration (1134.466667).
            string ts = Path.Combine(_video.Dir, "clip.ts");
            LibavVideo.FFmpeg("-v error -f lavfi -i testsrc=duration=1.2:size=160x120:rate=30000/1001 -c:v mpeg2video \"" + ts + "\"");
            Forensic_Video_Report.VideoItem video = new Forensic_Video_Report.VideoItem(ts, 3, 7, false);
            Assert.NotEqual(Math.Floor(video.DurationLong), video.DurationLong);

            // The player's place is taken by a script that writes down its arguments.
            string args = Path.Combine(_video.Dir, "args.txt");
            string player = Path.Combine(_video.Dir, "player.sh");
            System.IO.File.WriteAllText(player, "#!/bin/sh\necho \"$@\" > \"" + args + ".part\"; mv \"" + args + ".part\" \"" + args + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + player + "\"").WaitForExit();
            Type plugin = typeof(Forensic_Video_Report.VideoItem).Assembly.GetType("Forensic_Video_Report.Model.PluginlibavPlay");
            object start = Activator.CreateInstance(plugin);
            plugin.GetProperty("Excuter").SetValue(start, player);
            plugin.GetMethod("ExecuteExecuteCommand").Invoke(start, new object[] { video });

            for (int i = 0; i < 100 && !System.IO.File.Exists(args); i++)
                Thread.Sleep(100);
            Assert.Equal("EN 7 160 120 " + ts + " " + (long)video.DurationLong + " 3\n", System.IO.File.ReadAllText(args));
        }
    }
}
