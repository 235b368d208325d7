// Stand-in for Module1, the native half of libavewf (in the original a C++ FFmpeg + SDL +
// Direct3D 9 player and decoder with two outside scene-detection libraries). Memory, handles and
// the conversions of native data into managed objects. The managed code keeps addresses in 32-bit
// ints (it was built for x86), so every block handed out is kept in a table keyed by its low 32
// bits, which lets those ints be turned back into full addresses under 64-bit Mono.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using libavewf;
using libavewfsave;

internal static unsafe partial class Module1
{
	/// <summary>Stop flag of the capture loop.</summary>
	public static int ew;

	private static readonly object _tableLock = new object();
	private static readonly Dictionary<int, IntPtr> _blocks = new Dictionary<int, IntPtr>();
	private static readonly Dictionary<int, object> _handles = new Dictionary<int, object>();
	private static int _nextHandle = 0x100;

	public static void* av_mallocz(int size)
	{
		return Alloc(size);
	}

	public static void av_free(void* ptr)
	{
		Free(ptr);
	}

	public static void* @new(int size)
	{
		return Alloc(size);
	}

	public static void delete(void* ptr)
	{
		Free(ptr);
	}

	/// <summary>
	/// A zeroed block whose low 32 bits are not already in use, so they name it alone.
	/// </summary>
	private static void* Alloc(int size)
	{
		lock (_tableLock)
		{
			List<IntPtr> taken = new List<IntPtr>();
			try
			{
				while (true)
				{
					IntPtr p = Marshal.AllocHGlobal(size);
					int key = (int)(long)p;
					if (key != 0 && !_blocks.ContainsKey(key))
					{
						byte* b = (byte*)p;
						for (int i = 0; i < size; i++)
							b[i] = 0;
						_blocks[key] = p;
						return (void*)p;
					}
					taken.Add(p);
				}
			}
			finally
			{
				foreach (IntPtr p in taken)
					Marshal.FreeHGlobal(p);
			}
		}
	}

	private static void Free(void* ptr)
	{
		int key = (int)(long)ptr;
		lock (_tableLock)
		{
			IntPtr full;
			if (key != 0 && _blocks.TryGetValue(key, out full))
			{
				_blocks.Remove(key);
				Marshal.FreeHGlobal(full);
			}
		}
	}

	/// <summary>The full address of a block from the 32-bit int the managed code kept.</summary>
	public static void* Ptr(int key)
	{
		lock (_tableLock)
		{
			IntPtr full;
			if (key != 0 && _blocks.TryGetValue(key, out full))
				return (void*)full;
			return null;
		}
	}

	/// <summary>The 32-bit int the managed code keeps for a block.</summary>
	public static int Key(void* ptr)
	{
		return (int)(long)ptr;
	}

	/// <summary>A 32-bit handle for a managed object held by native state.</summary>
	public static int Handle(object target)
	{
		lock (_tableLock)
		{
			int key = _nextHandle++;
			_handles[key] = target;
			return key;
		}
	}

	public static object Target(int handle)
	{
		lock (_tableLock)
		{
			object target;
			_handles.TryGetValue(handle, out target);
			return target;
		}
	}

	public static void ReleaseHandle(int handle)
	{
		lock (_tableLock)
		{
			_handles.Remove(handle);
		}
	}

	/// <summary>The libav that owns a VideoState, from the handle at VideoState+290192.</summary>
	public static libav jb(int owner)
	{
		return (libav)Target(owner);
	}

	/// <summary>
	/// Turns the native event block at pts+0x54 into the libaveventhandler sent with every libavsave
	/// event; its Frame is a copy of the block's pixels, or null when it holds none.
	/// </summary>
	public static object jv(int saveevent)
	{
		SaveEvent* ev = (SaveEvent*)Ptr(saveevent);
		if (ev == null)
			return null;
		libaveventhandler handler = new libaveventhandler();
		handler.FileID = ev->FileID;
		handler.POSITIONID = ev->POSITIONID;
		handler.frameno = ev->frameno;
		handler.sceneno = ev->sceneno;
		handler.Progress = ev->Progress;
		handler.position = new DateTime(0).AddTicks((long)Math.Round(ev->position * TimeSpan.TicksPerSecond));
		if (ev->pixels != 0)
			handler.Frame = BitmapFromBgr24((byte*)Ptr(ev->pixels), ev->width, ev->height);
		return handler;
	}

	/// <summary>The frame the player shows now, as a Bitmap of the video's own size.</summary>
	public static object ja(VideoState* @is)
	{
		lock (PlayerFrameLock)
		{
			if (@is == null || @is->pixels == 0)
				return null;
			return BitmapFromBgr24((byte*)Ptr(@is->pixels), @is->width, @is->height);
		}
	}

	/// <summary>
	/// Whether content segmentation can run: 0 when it can. The scene detection is ffmpeg's, so it
	/// can run when ffmpeg starts.
	/// </summary>
	public static int ju()
	{
		return FFmpeg.Available() ? 0 : -1;
	}

	/// <summary>
	/// The check for an encrypted container hidden in the video file; an empty string when none is
	/// found.
	/// </summary>
	public static string jt(string fileName)
	{
		return AntiSteganoCrypt.Check(fileName);
	}

	/// <summary>Direct3D device and surface setup: a plain stand-in, no surface is made.</summary>
	public static void lx(VideoState* @is)
	{
		@is->surface = 0;
	}

	/// <summary>Direct3D release: a plain stand-in.</summary>
	public static void ly(VideoState* @is)
	{
		@is->surface = 0;
	}

	public static Bitmap BitmapFromBgr24(byte* pixels, int width, int height)
	{
		Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		try
		{
			for (int y = 0; y < height; y++)
				Buffer.MemoryCopy(pixels + (long)y * width * 3, (byte*)data.Scan0 + (long)y * data.Stride, data.Stride, width * 3);
		}
		finally
		{
			bitmap.UnlockBits(data);
		}
		return bitmap;
	}

	/// <summary>Copies managed bytes into a new native block and returns its 32-bit key.</summary>
	public static int NativeCopy(byte[] bytes)
	{
		byte* block = (byte*)Alloc(bytes.Length + 1);
		Marshal.Copy(bytes, 0, (IntPtr)block, bytes.Length);
		return Key(block);
	}

	public static string NativeString(int key)
	{
		byte* s = (byte*)Ptr(key);
		if (s == null)
			return null;
		int n = 0;
		while (s[n] != 0)
			n++;
		return System.Text.Encoding.UTF8.GetString(s, n);
	}
}
