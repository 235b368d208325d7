// Stand-in for the native structs of libavewf's C++ half (FFmpeg/SDL player state, the decoding
// thread of the segmenter, the gcroot holder and the scene-detection data set). Only the slots the
// managed code and the stand-ins use are named; the sizes are the ones the managed code assumes.
// Native types live in the global namespace, as they did in the mixed assembly.
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Player state (ffplay-style). The managed code reads volume at 290092, mute at 290096, the
/// owner handle at 290192, the status at 290196 and the surface at 290216.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 290304)]
internal struct VideoState
{
	[FieldOffset(290092)] public int volume;
	[FieldOffset(290096)] public int muted;
	[FieldOffset(290100)] public int paused;
	[FieldOffset(290104)] public int quit;
	[FieldOffset(290108)] public int step;
	[FieldOffset(290112)] public int seekpercent;
	[FieldOffset(290116)] public int fullscreen;
	[FieldOffset(290120)] public double position;
	[FieldOffset(290128)] public double duration;
	[FieldOffset(290136)] public double fps;
	[FieldOffset(290144)] public int frameno;
	[FieldOffset(290148)] public int framescount;
	[FieldOffset(290152)] public int width;
	[FieldOffset(290156)] public int height;
	[FieldOffset(290160)] public int pixels;
	[FieldOffset(290192)] public int owner;
	[FieldOffset(290196)] public int status;
	[FieldOffset(290216)] public int surface;
}
/// <summary>
/// State of one segmenting run: the opened file and its stream values. 0x54 holds the event
/// block (SaveEvent) the managed events are built from, 0x58 the CplNativeObj.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0xd0)]
internal struct DecodingThread
{
	[FieldOffset(0x00)] public double duration;
	[FieldOffset(0x08)] public double fps;
	[FieldOffset(0x10)] public int width;
	[FieldOffset(0x14)] public int height;
	[FieldOffset(0x18)] public int framescount;
	[FieldOffset(0x1c)] public int noseek;
	[FieldOffset(0x20)] public int filename;
	[FieldOffset(0x28)] public double starttime;
	[FieldOffset(0x54)] public int saveevent;
	[FieldOffset(0x58)] public int cplobj;
}

/// <summary>
/// Holds the GCHandle (as an int) of the libavsave that owns the decoding thread.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CplNativeObj
{
	public int handle;
}

/// <summary>
/// One event of the segmenter as the native side fills it; Module1.SaveEventSender turns it into a
/// libaveventhandler. pixels is a BGR24 block of width*height*3 bytes, or 0.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SaveEvent
{
	public int FileID;
	public int POSITIONID;
	public int frameno;
	public int sceneno;
	public int Progress;
	public double position;
	public int width;
	public int height;
	public int pixels;
}

/// <summary>
/// Result of scene detection (the TVS data set): start times in seconds of the scenes, and of
/// the shots with the scene each belongs to.
/// </summary>
public class TVSDataset
{
	public List<double> SceneStarts = new List<double>();
	public List<double> ShotStarts = new List<double>();
	public List<int> ShotScenes = new List<int>();
}
