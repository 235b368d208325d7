using System;
using System.Threading;

namespace libavewf
{
	/// <summary>
	/// Playback. libav_load_video runs the player on the calling thread until it is stopped; the
	/// other calls steer it from any thread. State changes are raised through VideoStateUpdate with
	/// the VideoStatus as sender, the playing position through VideoProgressUpdate with a Current
	/// as sender.
	/// </summary>
	public partial class libav
	{
		private readonly object _stateLock = new object();
		private Thread _playThread;

		/// <summary>
		/// Plays the file and returns once the player has quit. panel, width and height name the
		/// output window; volume is 0 to 128; duration (milliseconds) is used when the file tells
		/// none.
		/// </summary>
		public unsafe void libav_load_video(string fileName, IntPtr panel, int width, int height, int volume, long duration)
		{
			VideoState* state;
			lock (_stateLock)
			{
				_current = new Current();
				state = (VideoState*)Module1.av_mallocz(sizeof(VideoState));
				state->volume = volume;
				state->seekpercent = -1;
				state->owner = Module1.Handle(this);
				Module1.D3DSetup(state);
				@is = state;
				_playThread = Thread.CurrentThread;
			}
			try
			{
				Module1.PlayVideo(state, fileName, width, height, duration);
			}
			finally
			{
				_playThread = null;
			}
		}

		public unsafe void libav_video_stop()
		{
			lock (_stateLock)
			{
				if (@is != null)
					@is->quit = 1;
			}
		}

		/// <summary>
		/// Pauses a playing video and plays a paused one.
		/// </summary>
		public unsafe void libav_video_pause()
		{
			lock (_stateLock)
			{
				if (@is == null)
					return;
				@is->paused = @is->paused == 0 ? 1 : 0;
				@is->status = (int)(@is->paused != 0 ? VideoStatus.Paused : VideoStatus.PLAY);
				InvokeVideoStateUpdate();
			}
		}

		/// <summary>
		/// Shows the next frame and stays paused there.
		/// </summary>
		public unsafe void libav_video_framepp()
		{
			lock (_stateLock)
			{
				if (@is != null)
					Interlocked.Add(ref @is->step, 1);
			}
		}

		/// <summary>
		/// Shows the tenth frame from here and stays paused there.
		/// </summary>
		public unsafe void libav_video_frametenpp()
		{
			lock (_stateLock)
			{
				if (@is != null)
					Interlocked.Add(ref @is->step, 10);
			}
		}

		public unsafe void libav_set_volume(int volume)
		{
			lock (_stateLock)
			{
				if (@is != null)
					@is->volume = volume;
			}
		}

		/// <summary>
		/// Goes to the percentage (0 to 100) of the duration.
		/// </summary>
		public unsafe void libav_seek(int percent)
		{
			lock (_stateLock)
			{
				if (@is != null)
					@is->seekpercent = Math.Min(100, Math.Max(0, percent));
			}
		}

		/// <summary>
		/// Raises VideoNewBitmap with the frame shown now as a Bitmap.
		/// </summary>
		public unsafe void libav_video_snap()
		{
			lock (_stateLock)
			{
				if (@is != null)
					InvokeVideoNewBitmap();
			}
		}

		/// <summary>
		/// Copies the playing position into the Current and raises VideoProgressUpdate with it.
		/// </summary>
		public unsafe void InvokeVideoProgressUpdate()
		{
			Current current = _current;
			current.position = @is->position;
			current.duration = @is->duration;
			current.positionpercent = @is->duration > 0 ? (int)(@is->position * 100 / @is->duration) : 0;
			current.frameno = @is->frameno;
			current.framescount = @is->framescount;
			current.framespersecond = (int)Math.Round(@is->fps);
			current.fullscreen = @is->fullscreen;
			raise_VideoProgressUpdate(current, new EventArgs());
		}

		public void InvokeVideoNewD3DTexture()
		{
			raise_VideoNewD3DTexture(this, new EventArgs());
		}

		/// <summary>
		/// Stops the player if it still runs (waiting for it unless called from its own thread)
		/// and frees its state. Safe to call more than once.
		/// </summary>
		public unsafe void disposeall()
		{
			Thread playThread = _playThread;
			if (playThread != null && playThread != Thread.CurrentThread)
			{
				libav_video_stop();
				playThread.Join(5000);
			}
			lock (_stateLock)
			{
				if (@is == null)
					return;
				Module1.ReleaseHandle(@is->owner);
				Module1.ReleasePlayer(@is);
				Module1.av_free(@is);
				@is = null;
			}
		}
	}
}
