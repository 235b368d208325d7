namespace libavewfcapture
{
	public partial class libavcapture
	{
		/// <summary>
		/// Stops a running capture; the capture holds nothing else to release.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			libavcapture_stop();
		}
	}
}
