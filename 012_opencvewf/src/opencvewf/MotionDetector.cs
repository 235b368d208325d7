/*
 * Drives a native motion detector through a 232-byte state block that both sides read and write by
 * offset. Slot 0x4 holds a root with a GC handle to this object for the block's lifetime, while
 * every thumb call replaces the root at 0x0, a handle to saveeventhandler, before calling into
 * native code. MotionDetectorSetParameter only stores filter and motion settings for those calls,
 * and MotionDetectorStopScan and Release set words in the block to 1. The Invoke methods raise the
 * four events with a sender looked up through the 0x0 root, and Dispose or the finalizer frees the
 * native state and both roots.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace opencvewf
{
	public class MotionDetector : IDisposable
	{
		// Methods
		public unsafe MotionDetector()
		{
			this.saveeventhandler = new opencveventhandler();
			// malloc does not clear memory, so the constructor sets the owner slot at 0x4 and
			// zeroes the slot at 0x0 and the fields at 0x20 and 0xC0 itself. Release later sets 0x20 to 1.
			this.Plugin = (PluginMDState*)PInvokes.malloc(232u);
			// If making the handle throws, the root is deleted and the exception passes on; if
			// op_New returns null, slot 0x4 is left null and DestroyPlugin skips it.
			MotionDetectorRoot* rootPtr = (MotionDetectorRoot*)PInvokes.op_New(4u);
			MotionDetectorRoot* ownerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)rootPtr) = ptr.ToPointer();
					ownerRoot = rootPtr;
				}
				else
				{
					ownerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(rootPtr);
				throw;
			}
			*(EventHandlerRoot**)Plugin = null;
			*(MotionDetectorRoot**)((int*)Plugin + 1 /* Class field offset: 0x4*/) = ownerRoot;
			*((int*)Plugin + 8 /* Class field offset: 0x20*/) = 0;
			*((int*)Plugin + 48 /* Class field offset: 0xC0*/) = 0;
		}

		private void FinalizePlugin()
		{
			this.DestroyPlugin();
		}

		/// <summary>
		/// Frees the handle and deletes the root that the last thumb call left in slot 0x0, before
		/// the next one takes its place.
		/// </summary>
		private unsafe void ReleaseHandlerRoot()
		{
			if (*(uint*)Plugin != 0)
			{
				PInvokes.FreeGCHandle((void*)*(uint*)Plugin);
				PInvokes.op_Delete((void*)*(uint*)Plugin);
			}
		}

		private unsafe void DestroyPlugin()
		{
			if (this.Plugin == null)
			{
				return;
			}
			// The native state is freed first while both roots are still in place, then the owner
			// root, then the 0x0 root; Plugin is cleared last, so the early return makes a second
			// call do nothing.
			PInvokes.MotionDetectorFree(this.Plugin);
			PluginMDState* plugin = this.Plugin;
			if (plugin != null)
			{
				if (*((uint*)plugin + 1 /* Class field offset: 0x4*/) != 0)
				{
					PInvokes.FreeGCHandle((void*)*((uint*)plugin + 1 /* Class field offset: 0x4*/));
					PInvokes.op_Delete((void*)*((uint*)plugin + 1 /* Class field offset: 0x4*/));
				}
			}
			PluginMDState* plugin1 = this.Plugin;
			if (plugin1 != null)
			{
				if (*(uint*)plugin1 != 0)
				{
					PInvokes.FreeGCHandle((void*)*(uint*)plugin1);
					PInvokes.op_Delete((void*)*(uint*)plugin1);
				}
			}
			this.Plugin = null;
		}

		public unsafe int GetFPS()
		{
			int Result;
			
			// Nothing in this class writes 0x24, so the value comes from the native side; anything
			// outside 1 to 99 falls back to 30, so 25 returns 25 while 0 or 120 return 30.
			if ((*((int*)Plugin + 9 /* Class field offset: 0x24*/) > 0) && (*((int*)Plugin + 9 /* Class field offset: 0x24*/) < 100))
			{
				Result = *((int*)Plugin + 9 /* Class field offset: 0x24*/);
			}
			else
			{
				Result = 30;
			}

			return Result;
		}

		public unsafe void GetThumb(int Position)
		{
			// The new root is built before ReleaseHandlerRoot frees the old one, so a throw here
			// leaves slot 0x0 untouched.
			EventHandlerRoot* rootPtr = (EventHandlerRoot*)PInvokes.op_New(4u);
			EventHandlerRoot* handlerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this.saveeventhandler);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)rootPtr) = ptr.ToPointer();
					handlerRoot = rootPtr;
				}
				else
				{
					handlerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(rootPtr);
				throw;
			}
			// ReleaseHandlerRoot deletes the old root without clearing the slot, so the store
			// right after it must follow with nothing between, or DestroyPlugin would free a root
			// already deleted.
			ReleaseHandlerRoot();
			*(EventHandlerRoot**)Plugin = handlerRoot;
			
			*(long*)((int*)Plugin + 20 /* Class field offset: 0x50*/) = (long)Position;
			
			// Position has been widened into the 64-bit field at 0x50, which ends before the
			// brightness double at 0x60.
			PInvokes.MotionDetectorGetThumb(Plugin);
		}

		/// <summary>
		/// Same steps as GetThumb, with the same Position field at 0x50, but ends in the native
		/// discrete-thumb call.
		/// </summary>
		public unsafe void GetThumbDiscrete(int Position)
		{
			EventHandlerRoot* rootPtr = (EventHandlerRoot*)PInvokes.op_New(4u);
			EventHandlerRoot* handlerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this.saveeventhandler);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)rootPtr) = ptr.ToPointer();
					handlerRoot = rootPtr;
				}
				else
				{
					handlerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(rootPtr);
				throw;
			}
			ReleaseHandlerRoot();
			*(EventHandlerRoot**)Plugin = handlerRoot;
			
			*(long*)((int*)Plugin + 20 /* Class field offset: 0x50*/) = (long)Position;
			
			PInvokes.MotionDetectorGetThumbDiscrete(Plugin);
		}

		public unsafe void NextThumb()
		{
			EventHandlerRoot* rootPtr = (EventHandlerRoot*)PInvokes.op_New(4u);
			EventHandlerRoot* handlerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this.saveeventhandler);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)rootPtr) = ptr.ToPointer();
					handlerRoot = rootPtr;
				}
				else
				{
					handlerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(rootPtr);
				throw;
			}
			ReleaseHandlerRoot();
			*(EventHandlerRoot**)Plugin = handlerRoot;
			
			// No position is written, so the native call works from whatever the block already
			// holds from earlier calls.
			PInvokes.MotionDetectorNextThumb(Plugin);
		}

		public unsafe void FilterThumb()
		{
			EventHandlerRoot* rootPtr = (EventHandlerRoot*)PInvokes.op_New(4u);
			EventHandlerRoot* handlerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this.saveeventhandler);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)rootPtr) = ptr.ToPointer();
					handlerRoot = rootPtr;
				}
				else
				{
					handlerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(rootPtr);
				throw;
			}
			ReleaseHandlerRoot();
			*(EventHandlerRoot**)Plugin = handlerRoot;
			
			PInvokes.MotionDetectorFilterThumb(Plugin);
		}

		public unsafe void InvokeThumbFrameUpdate()
		{
			// The sender comes from the root now in slot 0x0; before any thumb call that slot
			// still holds the null the constructor wrote, so the lookup gets 0.
			int handlerRoot = *(int*)Plugin;
			EventHandler handler = ThumbFrameUpdatedEvent;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}

		public unsafe void InvokeSaveUpdate()
		{
			int handlerRoot = *(int*)Plugin;
			// SaveUpdatedEvent backs the public ExportUpdated event, so this raises ExportUpdated.
			EventHandler handler = SaveUpdatedEvent;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}

		public unsafe void InvokeScanUpdate()
		{
			int handlerRoot = *(int*)Plugin;
			EventHandler handler = Scanupdatedevent;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}

		public unsafe void InvokeMotionDetectionUpdated()
		{
			int handlerRoot = *(int*)Plugin;
			EventHandler handler = Motionupdatedevent;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}

		/// <summary>
		/// Only stores values and calls no native code; Contrast 20 is stored as 1.2, Gamma 150 as
		/// 1.5, Rotation 90 as -90.
		/// </summary>
		public unsafe void MotionDetectorSetParameter(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, [MarshalAs(UnmanagedType.U1)] bool MotionDetectionActivated, int Motionsize, int crop, int x, int y, int w, int h)
		{
			
			*(double*)((int*)Plugin + 24 /* Class field offset: 0x60*/) = Brightness;
			*(double*)((int*)Plugin + 26 /* Class field offset: 0x68*/) = ((Contrast + 100) / 100);
			*(double*)((int*)Plugin + 28 /* Class field offset: 0x70*/) = (Gamma / 100);
			*((int*)Plugin + 32 /* Class field offset: 0x80*/) = -Rotation;
			*((int*)Plugin + 30 /* Class field offset: 0x78*/) = Deinterlace;
			*((int*)Plugin + 31 /* Class field offset: 0x7C*/) = DeinterlaceReverse;
			*((int*)Plugin + 15 /* Class field offset: 0x3C*/) = crop;
			*((int*)Plugin + 16 /* Class field offset: 0x40*/) = x;
			*((int*)Plugin + 17 /* Class field offset: 0x44*/) = y;
			*((int*)Plugin + 18 /* Class field offset: 0x48*/) = w;
			*((int*)Plugin + 19 /* Class field offset: 0x4C*/) = h;
			*((int*)Plugin + 51 /* Class field offset: 0xCC*/) = Motionsize;
			// The bool is kept in the block as an int, 1 or 0.
			if (MotionDetectionActivated == true)
			{
				*((int*)Plugin + 47 /* Class field offset: 0xBC*/) = 1;
			}
			else
			{
				*((int*)Plugin + 47 /* Class field offset: 0xBC*/) = 0;
				
			}
		}

		/// <summary>
		/// Only sets 0xE0 to 1 and always returns true; it does not wait for any scan to end.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool MotionDetectorStopScan()
		{
			*((int*)Plugin + 56 /* Class field offset: 0xE0*/) = 1;
			
			return true;
		}

		public unsafe void Release()
		{
			// Once Dispose has cleared Plugin, this does nothing.
			PluginMDState* plugin = this.Plugin;
			if (plugin != null)
			{
				*((int*)plugin + 8 /* Class field offset: 0x20*/) = 1;
			}

		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches end in DestroyPlugin, so the finalizer also frees the native state;
			// SuppressFinalize after Dispose(true) stops a second run, and the null check in
			// DestroyPlugin would end one anyway.
			if (!disposing)
			{
				this.FinalizePlugin();
			}
			else
			{
				this.DestroyPlugin();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		~MotionDetector()
		{
			this.Dispose(false);
		}
		// Events
		public event EventHandler ThumbFrameUpdated
		{
			// Synchronized locks on this instance, so two concurrent subscribers cannot both read
			// the old delegate and drop one.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ThumbFrameUpdatedEvent = (EventHandler)Delegate.Combine(this.ThumbFrameUpdatedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ThumbFrameUpdatedEvent = (EventHandler)Delegate.Remove(this.ThumbFrameUpdatedEvent, value);
			}
		}

		[SpecialName]
		protected void raise_ThumbFrameUpdated(object value0, EventArgs value1)
		{
			// Copying to a local first keeps a concurrent remove from nulling the field between
			// the check and the call.
			EventHandler valueLocal1 = this.ThumbFrameUpdatedEvent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}

		public event EventHandler MotionDetectionUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.Motionupdatedevent = (EventHandler)Delegate.Combine(this.Motionupdatedevent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.Motionupdatedevent = (EventHandler)Delegate.Remove(this.Motionupdatedevent, value);
			}
		}

		[SpecialName]
		protected void raise_MotionDetectionUpdated(object value0, EventArgs value1)
		{
			EventHandler valueLocal1 = this.Motionupdatedevent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}

		public event EventHandler ScanUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.Scanupdatedevent = (EventHandler)Delegate.Combine(this.Scanupdatedevent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.Scanupdatedevent = (EventHandler)Delegate.Remove(this.Scanupdatedevent, value);
			}
		}

		[SpecialName]
		protected void raise_ScanUpdated(object value0, EventArgs value1)
		{
			EventHandler valueLocal1 = this.Scanupdatedevent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}

		public event EventHandler ExportUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.SaveUpdatedEvent = (EventHandler)Delegate.Combine(this.SaveUpdatedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.SaveUpdatedEvent = (EventHandler)Delegate.Remove(this.SaveUpdatedEvent, value);
			}
		}

		[SpecialName]
		protected void raise_ExportUpdated(object value0, EventArgs value1)
		{
			EventHandler valueLocal1 = this.SaveUpdatedEvent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}
		private EventHandler ThumbFrameUpdatedEvent;
		private EventHandler Motionupdatedevent;
		private EventHandler Scanupdatedevent;
		private EventHandler SaveUpdatedEvent;
		/// <summary>
		/// Each thumb call takes a new handle to this object into slot 0x0, and the Invoke methods
		/// resolve their sender through it.
		/// </summary>
		public opencveventhandler saveeventhandler;
		private unsafe PluginMDState* Plugin;
		private string VideoFileName;
		private int max_frames;
	}
}
