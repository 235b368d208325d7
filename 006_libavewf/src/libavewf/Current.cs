/*
 * Plain data holder for playback position, percentage, frame counters, frame rate, duration and
 * fullscreen flag.
 */
namespace libavewf
{
	public class Current
	{
		public double position;
		public int positionpercent;
		public int frameno;
		public int framespersecond;
		public double duration;
		public int framescount;
		public int fullscreen;
	}
}
