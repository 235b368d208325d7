/*
 * Wraps a native VideoState pointer and reads or writes 32-bit int fields at fixed byte offsets
 * into it. Five events keep their handler lists under an instance lock. Muting writes a status
 * code and then raises VideoStateUpdate on the instance found through a stored handle, with the
 * status as sender. Every Dispose path ends in disposeall.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

[assembly: RuntimeCompatibility(WrapNonExceptionThrows = false)]
namespace libavewf
{
	public partial class libav : IDisposable
	{
		private EventHandler videoStateUpdate;
		private EventHandler videoProgressUpdate;
		private EventHandler videoNewBitmap;
		private EventHandler videoNewD3DTexture;
		private EventHandler backButtonPressed;
		/// <summary>
		/// Every accessor dereferences this at byte offsets, so it must point to live native state
		/// before any of them is called.
		/// </summary>
		private unsafe VideoState* @is;
		private Current _current;
		private IntPtr _scene;
		private string _SnapDir;
		private string _Name;

		public event EventHandler VideoStateUpdate
		{
			// Synchronized locks the instance, so concurrent add and remove calls cannot lose a
			// handler while Combine builds the new delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				videoStateUpdate = (EventHandler)Delegate.Combine(videoStateUpdate, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				videoStateUpdate = (EventHandler)Delegate.Remove(videoStateUpdate, value);
			}
		}

		[SpecialName]
		protected void raise_VideoStateUpdate(object value0, EventArgs value1)
		{
			// Copying the field to a local first means a remove between the null check and the
			// call cannot cause a null invocation.
			EventHandler eventHandler = videoStateUpdate;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public event EventHandler VideoProgressUpdate
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				videoProgressUpdate = (EventHandler)Delegate.Combine(videoProgressUpdate, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				videoProgressUpdate = (EventHandler)Delegate.Remove(videoProgressUpdate, value);
			}
		}

		[SpecialName]
		protected void raise_VideoProgressUpdate(object value0, EventArgs value1)
		{
			EventHandler eventHandler = videoProgressUpdate;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public event EventHandler VideoNewBitmap
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				videoNewBitmap = (EventHandler)Delegate.Combine(videoNewBitmap, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				videoNewBitmap = (EventHandler)Delegate.Remove(videoNewBitmap, value);
			}
		}

		[SpecialName]
		protected void raise_VideoNewBitmap(object value0, EventArgs value1)
		{
			EventHandler eventHandler = videoNewBitmap;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public event EventHandler VideoNewD3DTexture
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				videoNewD3DTexture = (EventHandler)Delegate.Combine(videoNewD3DTexture, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				videoNewD3DTexture = (EventHandler)Delegate.Remove(videoNewD3DTexture, value);
			}
		}

		[SpecialName]
		protected void raise_VideoNewD3DTexture(object value0, EventArgs value1)
		{
			EventHandler eventHandler = videoNewD3DTexture;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public event EventHandler BackButtonPressed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				backButtonPressed = (EventHandler)Delegate.Combine(backButtonPressed, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				backButtonPressed = (EventHandler)Delegate.Remove(backButtonPressed, value);
			}
		}

		[SpecialName]
		protected void raise_BackButtonPressed(object value0, EventArgs value1)
		{
			EventHandler eventHandler = backButtonPressed;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		public unsafe int libav_get_volume()
		{
			// Reads the int at byte offset 290092 from the start of the state.
			return *(int*)((IntPtr)((void*)@is) + 290092);
		}

		public unsafe void libav_video_mute()
		{
			// Toggles the flag: 0 becomes 1, and any nonzero value, for example 7, becomes 0.
			int num = ((*(int*)((IntPtr)((void*)@is) + 290096) == 0) ? 1 : 0);
			*(int*)((IntPtr)((void*)@is) + 290096) = num;
			*(int*)((IntPtr)((void*)@is) + 290196) = 5;
			// The handle at offset 290192 is resolved through Module1, and the event is raised on
			// that instance, which may not be this one.
			Module1.LibavFromHandle(*(int*)((IntPtr)((void*)@is) + 290192)).InvokeVideoStateUpdate();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool libav_video_ismute()
		{
			// Any nonzero value counts as muted.
			return *(int*)((IntPtr)((void*)@is) + 290096) != 0;
		}

		public unsafe IntPtr libav_surface()
		{
			// The surface value is read as a 32-bit int before it is put into the IntPtr.
			IntPtr result = new IntPtr(*(int*)((IntPtr)((void*)@is) + 290216));
			return result;
		}

		public unsafe void libav_D3DSetup()
		{
			Module1.D3DSetup(@is);
		}

		public unsafe void libav_D3DRelease()
		{
			Module1.D3DRelease(@is);
		}

		public unsafe void InvokeVideoStateUpdate()
		{
			EventHandler eventHandler = videoStateUpdate;
			// An EventArgs is created on every call, even when there are no handlers.
			EventArgs eventArgs = new EventArgs();
			if (eventHandler != null)
			{
				// The sender is the status int boxed as VideoStatus, not this object, so handlers
				// must cast sender to read it.
				eventHandler((VideoStatus)(*(int*)((IntPtr)((void*)@is) + 290196)), eventArgs);
			}
		}

		public unsafe void InvokeVideoNewBitmap()
		{
			EventArgs eventArgs = new EventArgs();
			// Module1.CurrentFrame is called even when there are no subscribers, because it runs before the
			// handler check.
			object sender = Module1.CurrentFrame(@is);
			EventHandler eventHandler = videoNewBitmap;
			if (eventHandler != null)
			{
				// Handlers receive the frame object from Module1.CurrentFrame as sender.
				eventHandler(sender, eventArgs);
			}
		}

		public void InvokeBackButtonPressed()
		{
		}

		private void ReleaseOnDestroy()
		{
			disposeall();
		}

		private void ReleaseOnFinalize()
		{
			disposeall();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches call disposeall, so the disposing flag does not change what happens.
			if (disposing)
			{
				disposeall();
				return;
			}
			disposeall();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			// After disposal the runtime will not run a finalizer for this object.
			GC.SuppressFinalize(this);
		}
	}
}
