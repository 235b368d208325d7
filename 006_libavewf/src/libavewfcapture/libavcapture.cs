/*
 * Gives capture callers a CaptureNewBitmap event, whose handler list is changed under an instance
 * lock, and a stop request made through a static flag. Dispose calls Dispose(true) and then
 * suppresses finalization.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using libavewf;

namespace libavewfcapture
{
	public partial class libavcapture : IDisposable
	{
		private EventHandler captureNewBitmap;
		private string _Name;

		public event EventHandler CaptureNewBitmap
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				captureNewBitmap = (EventHandler)Delegate.Combine(captureNewBitmap, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				captureNewBitmap = (EventHandler)Delegate.Remove(captureNewBitmap, value);
			}
		}

		[SpecialName]
		protected void raise_CaptureNewBitmap(object value0, EventArgs value1)
		{
			// The local copy keeps a concurrent remove from causing a null invocation.
			EventHandler eventHandler = captureNewBitmap;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public void libavcapture_stop()
		{
			// This only sets the static flag Module1.CaptureStop to 1 and returns without waiting. The flag
			// is shared by every instance.
			Module1.CaptureStop = 1;
		}

		public void Dispose()
		{
			Dispose(true);
			// The runtime will not run a finalizer for this object after it is disposed.
			GC.SuppressFinalize(this);
		}
	}
}
