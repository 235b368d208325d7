using System;
using System.Drawing;

namespace libavewfsave
{
	/// <summary>
	/// One event of the segmenter: the sender of every libavsave event. NewVideoBitmap carries a
	/// frame with its number, scene and time position; ProgressUpdate carries Progress in percent.
	/// It is a parameter of the segmentation pipe service, so it must be serializable.
	/// </summary>
	[Serializable]
	public class libaveventhandler
	{
		public int FileID;
		public int POSITIONID;
		public int frameno;
		public int sceneno;
		public int Progress;
		public DateTime position;
		public Bitmap Frame;
	}
}
