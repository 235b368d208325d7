// Stand-in for the native player of libavewf (ffplay-style FFmpeg decoding, SDL window and audio,
// Direct3D 9 surface): decodes the video with Debian's ffmpeg into the frame block of the
// VideoState at the file's own pace, and answers pause, frame steps, seek and stop. There is no
// sound and no Direct3D surface (libav_surface gives 0); snapshots are the decoded frames.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using libavewf;

internal static unsafe partial class Module1
{
	/// <summary>How long SDL_EVENT_HELPPAGELOADED stands before playing starts, in ms.</summary>
	private const int LoadedStateHold = 300;

	/// <summary>Guards the frame block while it is written or copied.</summary>
	public static readonly object PlayerFrameLock = new object();

	/// <summary>
	/// Runs the player until quit is set. Raises SDL_EVENT_HELPPAGELOADED once the file is open,
	/// then PLAY, Paused, SDL_EVENT_TIME_UP at the end of the file, and SDL_EVENT_QUIT last; after
	/// that the state is no longer touched, so a handler of SDL_EVENT_QUIT may free it.
	/// </summary>
	public static void PlayVideo(VideoState* @is, string fileName, int width, int height, long duration)
	{
		libav owner = LibavFromHandle(@is->owner);
		FFmpeg.MediaInfo info = FFmpeg.Probe(fileName);
		if (info == null)
		{
			SetStatus(@is, owner, VideoStatus.SDL_EVENT_QUIT);
			return;
		}
		@is->duration = info.Duration > 0 ? info.Duration : duration / 1000.0;
		@is->fps = info.Fps > 0 ? info.Fps : 25;
		@is->framescount = info.FramesCount;
		int size = info.Width * info.Height * 3;
		lock (PlayerFrameLock)
		{
			@is->width = info.Width;
			@is->height = info.Height;
			@is->pixels = Key(av_mallocz(size));
		}
		SetStatus(@is, owner, VideoStatus.SDL_EVENT_HELPPAGELOADED);
		// The player polls for the loaded state every 100 ms: it is held long enough to be seen.
		Thread.Sleep(LoadedStateHold);
		SetStatus(@is, owner, VideoStatus.PLAY);

		byte[] buffer = new byte[size];
		Process decoder = null;
		double startAt = 0;
		int decoded = 0;
		bool ended = false;
		bool show = false;
		double due = -1;
		Stopwatch clock = Stopwatch.StartNew();
		try
		{
			while (@is->quit == 0)
			{
				int seek = Interlocked.Exchange(ref @is->seekpercent, -1);
				if (seek >= 0)
				{
					StopDecoder(ref decoder);
					startAt = @is->duration * seek / 100.0;
					decoded = 0;
					ended = false;
					show = true;
				}
				if (!show && (ended || (@is->paused != 0 && @is->step == 0)))
				{
					Thread.Sleep(10);
					continue;
				}
				show = false;
				if (decoder == null)
				{
					decoder = FFmpeg.StartDecoder(fileName, startAt);
					due = -1;
				}
				if (!ReadFrame(decoder.StandardOutput.BaseStream, buffer))
				{
					StopDecoder(ref decoder);
					ended = true;
					@is->step = 0;
					SetStatus(@is, owner, VideoStatus.SDL_EVENT_TIME_UP);
					continue;
				}
				lock (PlayerFrameLock)
				{
					System.Runtime.InteropServices.Marshal.Copy(buffer, 0, (IntPtr)Ptr(@is->pixels), size);
				}
				@is->position = Math.Min(@is->duration, startAt + decoded / @is->fps);
				@is->frameno = (int)Math.Round(@is->position * @is->fps);
				decoded++;
				owner.InvokeVideoProgressUpdate();
				owner.InvokeVideoNewD3DTexture();

				if (@is->step > 0)
				{
					due = -1;
					if (Interlocked.Decrement(ref @is->step) == 0 && @is->paused == 0)
					{
						@is->paused = 1;
						SetStatus(@is, owner, VideoStatus.Paused);
					}
					continue;
				}
				// Plays at the file's frame rate: waits until the next frame is due.
				if (due < 0)
					due = clock.Elapsed.TotalSeconds;
				due += 1 / @is->fps;
				while (@is->quit == 0 && @is->seekpercent < 0 && @is->paused == 0
					&& clock.Elapsed.TotalSeconds < due)
					Thread.Sleep(2);
				if (@is->paused != 0)
					due = -1;
			}
		}
		finally
		{
			StopDecoder(ref decoder);
		}
		SetStatus(@is, owner, VideoStatus.SDL_EVENT_QUIT);
	}

	/// <summary>Frees the frame block of a player's state.</summary>
	public static void ReleasePlayer(VideoState* @is)
	{
		lock (PlayerFrameLock)
		{
			if (@is->pixels != 0)
			{
				delete(Ptr(@is->pixels));
				@is->pixels = 0;
			}
		}
	}

	private static void SetStatus(VideoState* @is, libav owner, VideoStatus status)
	{
		@is->status = (int)status;
		owner.InvokeVideoStateUpdate();
	}

	private static bool ReadFrame(Stream stream, byte[] buffer)
	{
		int read = 0;
		while (read < buffer.Length)
		{
			int n = stream.Read(buffer, read, buffer.Length - read);
			if (n <= 0)
				return false;
			read += n;
		}
		return true;
	}

	private static void StopDecoder(ref Process decoder)
	{
		if (decoder == null)
			return;
		try
		{
			if (!decoder.HasExited)
				decoder.Kill();
			decoder.WaitForExit();
		}
		catch
		{
		}
		decoder.Dispose();
		decoder = null;
	}
}
