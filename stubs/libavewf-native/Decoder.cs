// Stand-in for the segmenter's native decoding (FFmpeg decoding thread, and scene detection by
// the outside libraries of Fraunhofer HHI and Nablet): opens the file with ffprobe, decodes single
// frames with ffmpeg into the native event block at DecodingThread+0x54, and finds scene cuts with
// ffmpeg's scene-change score.
using System;
using System.Collections.Generic;
using System.Text;

internal static unsafe partial class Module1
{
	/// <summary>Probes the file into the decoding thread; 0 on success, -1 when it cannot be opened.</summary>
	public static int OpenDecodingThread(DecodingThread* pts, string fileName, int noSeek)
	{
		FFmpeg.MediaInfo info = FFmpeg.Probe(fileName);
		if (info == null)
			return -1;
		CloseDecodingThread(pts);
		pts->duration = info.Duration;
		pts->starttime = info.StartTime;
		pts->fps = info.Fps;
		pts->width = info.Width;
		pts->height = info.Height;
		pts->framescount = info.FramesCount;
		pts->noseek = noSeek;
		pts->filename = NativeCopy(Encoding.UTF8.GetBytes(fileName));
		return 0;
	}

	public static void CloseDecodingThread(DecodingThread* pts)
	{
		if (pts->filename != 0)
		{
			delete(Ptr(pts->filename));
			pts->filename = 0;
		}
	}

	/// <summary>
	/// Decodes the first frame at or after the time (seconds from the start) into the event block:
	/// its pixels, size and own time. A time past the last frame gives the last frame. 0 on
	/// success, -1 when no frame was decoded.
	/// </summary>
	public static int DecodeFrame(DecodingThread* pts, SaveEvent* ev, double seconds)
	{
		FFmpeg.MediaInfo info = new FFmpeg.MediaInfo();
		info.Width = pts->width;
		info.Height = pts->height;
		info.StartTime = pts->starttime;
		double last = pts->duration - (pts->fps > 0 ? 1.0 / pts->fps : 0);
		if (pts->duration > 0 && seconds > last)
			seconds = Math.Max(0, last);
		FFmpeg.Frame frame = FFmpeg.FrameAt(NativeString(pts->filename), info, seconds, pts->noseek != 0);
		if (frame == null)
			return -1;
		ReleaseFrame(ev);
		ev->pixels = NativeCopy(frame.Pixels);
		ev->width = frame.Width;
		ev->height = frame.Height;
		ev->position = frame.Position;
		return 0;
	}

	public static void ReleaseFrame(SaveEvent* ev)
	{
		if (ev->pixels != 0)
		{
			delete(Ptr(ev->pixels));
			ev->pixels = 0;
		}
	}

	/// <summary>Times (seconds) of the scene cuts whose change score exceeds the threshold (0 to 1).</summary>
	public static List<double> DetectScenes(DecodingThread* pts, double threshold)
	{
		return FFmpeg.SceneCuts(NativeString(pts->filename), threshold);
	}

	/// <summary>The duration in seconds, or -1 when the file cannot be opened.</summary>
	public static double Duration(string fileName)
	{
		FFmpeg.MediaInfo info = FFmpeg.Probe(fileName);
		return info == null ? -1 : info.Duration;
	}

	/// <summary>The container's metadata tags, or null when the file cannot be opened.</summary>
	public static Dictionary<string, string> MetaData(string fileName)
	{
		FFmpeg.MediaInfo info = FFmpeg.Probe(fileName);
		return info == null ? null : info.Tags;
	}
}
