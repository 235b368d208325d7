// Stand-in for Module1, the native half of libavewf (in the original a C++ FFmpeg + SDL +
// Direct3D 9 player and decoder with two outside scene-detection libraries). Memory, handles and
// the conversions of native data into managed objects. The managed code keeps addresses in 32-bit
// ints (it was built for x86), so every block is handed out by NativeHeap (from
// stubs/opencvewf-native, compiled in here too), which keys it by its low 32 bits and so lets those
// ints be turned back into full addresses under 64-bit Mono.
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
	public static int CaptureStop;

	private static readonly object _tableLock = new object();
	private static readonly Dictionary<int, object> _handles = new Dictionary<int, object>();
	private static int _nextHandle = 0x100;

	public static void* av_mallocz(int size)
	{
		return NativeHeap.Alloc((uint)size);
	}

	public static void av_free(void* ptr)
	{
		NativeHeap.Free(ptr);
	}

	public static void* @new(int size)
	{
		return NativeHeap.Alloc((uint)size);
	}

	public static void delete(void* ptr)
	{
		NativeHeap.Free(ptr);
	}

	/// <summary>The full address of a block from the 32-bit int the managed code kept.</summary>
	public static void* Ptr(int key)
	{
		return NativeHeap.Resolve((void*)key);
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
	public static libav LibavFromHandle(int owner)
	{
		return (libav)Target(owner);
	}

	/// <summary>
	/// Turns the native event block at pts+0x54 into the libaveventhandler sent with every libavsave
	/// event; its Frame is a copy of the block's pixels, or null when it holds none.
	/// </summary>
	public static object SaveEventSender(int saveevent)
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
	public static object CurrentFrame(VideoState* @is)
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
	public static string CheckAntiSteganoCrypt(string fileName)
	{
		return AntiSteganoCrypt.Check(fileName);
	}

	/// <summary>Direct3D device and surface setup: a plain stand-in, no surface is made.</summary>
	public static void D3DSetup(VideoState* @is)
	{
		@is->surface = 0;
	}

	/// <summary>Direct3D release: a plain stand-in.</summary>
	public static void D3DRelease(VideoState* @is)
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
		byte* block = (byte*)NativeHeap.Alloc((uint)bytes.Length + 1);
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
