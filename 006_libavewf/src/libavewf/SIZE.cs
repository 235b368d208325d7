namespace libavewf
{
	/// <summary>
	/// Width and height of the video output in pixels.
	/// </summary>
	public class SIZE
	{
		public int Width;
		public int Height;
	}
}
