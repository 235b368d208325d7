using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace opencvewf
{
    /// <summary>
    /// Wrapper over a 232-byte native averaging state block. It is the same size as
    /// MotionDetector's block but has a different field layout, so offsets cannot be shared between
    /// the two classes.
    /// </summary>
    public class FrameAverager : IDisposable
	{
		// Methods
		public unsafe FrameAverager()
		{
			this.saveeventhandler = new opencveventhandler();
			// Slot 0x0 starts empty and the owner slot at 0x4 is set here. Slot 0x0 is filled by
			// GetThumb, NextThumb or FilterThumb.
			this.Plugin = (PluginFAState*)PInvokes.malloc(232u);
			*(EventHandlerRoot**)Plugin = null;
			FrameAveragerRoot* rootPtr = (FrameAveragerRoot*)PInvokes.op_New(4u);
			FrameAveragerRoot* ownerRoot;
			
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
			*(FrameAveragerRoot**)((int*)Plugin + 1 /* Class field offset: 0x4*/) = ownerRoot;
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
			// Native teardown runs before the roots at 0x4 and 0x0 are deleted, and any zero slot
			// is skipped.
			if (this.Plugin == null)
			{
				return;
			}
			PInvokes.FrameAveragerFree(Plugin);
			PluginFAState* plugin = this.Plugin;
			if (plugin != null)
			{
				if (*((uint*)plugin + 1 /* Class field offset: 0x4*/) != 0)
				{
					PInvokes.FreeGCHandle((void*)*((uint*)plugin + 1 /* Class field offset: 0x4*/));
					PInvokes.op_Delete((void*)*((uint*)plugin + 1 /* Class field offset: 0x4*/));
				}
			}
			PluginFAState* plugin1 = this.Plugin;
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

		/// <summary>
		/// Frame rate from 0x24, used only from 1 to 99; any other value gives 30.
		/// </summary>
		public unsafe int GetFPS()
		{
			int Result;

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

		/// <summary>
		/// Points slot 0x0 at a new root for saveeventhandler, then stores Position widened to 64
		/// bits at 0x50 before the native call.
		/// </summary>
		public unsafe void GetThumb(int Position)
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
			
			PInvokes.FrameAveragerGetThumb(Plugin);
		}

		public unsafe void NextThumb()
		{
			// Same slot 0x0 replacement as GetThumb; no position is written, so the native side
			// works from its current state.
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

			PInvokes.FrameAveragerNextThumb(Plugin);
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

			PInvokes.FrameAveragerFilterThumb(Plugin);
		}

		/// <summary>
		/// Opens the video for the native half, which reads its frame rate into 0x24 and its frame
		/// count and length for the thumb events. The name is kept for AverageThumb, which reads the
		/// frames again. The only caller passes 0 for Mode, and nothing reads it.
		/// </summary>
		public unsafe void FrameAveragerInit(string file, int Mode)
		{
			this.VideoFileName = file;
			PInvokes.FrameAveragerInit(file, Plugin);
		}

		/// <summary>
		/// Averages frames from Begin percent of the video: Frames of them, or all up to End percent
		/// when Frames is 0. A box with a width and height (x, y, w, h) is cut from each frame; zeros
		/// keep the whole frame. Slot 0x0 gets a new root as in GetThumb, the request is stored from
		/// 0x58 and 0x9C, and the native half raises AverageFrameUpdated after each frame.
		/// </summary>
		public unsafe void AverageThumb(int Frames, int Begin, int End, int x, int y, int w, int h)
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

			*((int*)Plugin + 22 /* Class field offset: 0x58*/) = Frames;
			*((int*)Plugin + 23 /* Class field offset: 0x5C*/) = Begin;
			*((int*)Plugin + 24 /* Class field offset: 0x60*/) = End;
			*((int*)Plugin + 39 /* Class field offset: 0x9C*/) = x;
			*((int*)Plugin + 40 /* Class field offset: 0xA0*/) = y;
			*((int*)Plugin + 41 /* Class field offset: 0xA4*/) = w;
			*((int*)Plugin + 42 /* Class field offset: 0xA8*/) = h;

			PInvokes.FrameAveragerAverageThumb(this.VideoFileName, Plugin);
		}

		public unsafe void InvokeThumbFrameUpdate()
		{
			// The sender is what GetGCHandleTarget returns for slot 0x0, the root set by the
			// latest thumb call. This applies to all four Invoke methods.
			int handlerRoot = *(int*)Plugin;
			EventHandler handler = ThumbFrameUpdatedEvent;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}
        
        
		public unsafe void InvokeAverageFrameUpdate()
		{
			int handlerRoot = *(int*)Plugin;
			EventHandler handler = averageFrameUpdatedEvent;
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
			// ExportUpdated stores its subscribers in SaveUpdatedEvent, so this raises
			// ExportUpdated.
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

		/// <summary>
		/// Same scaling as MotionDetector at shifted offsets. Brightness goes to 0x68. Contrast 0
		/// becomes 1.0 and 50 becomes 1.5 at 0x70. Gamma 100 becomes 1.0 at 0x78. Rotation 90 is
		/// stored as -90 at 0x88. The crop flag sits at 0x38 and the box at 0x3C to 0x48.
		/// </summary>
		public unsafe void FrameAveragerSetParameter(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, int crop, int x, int y, int w, int h)
		{
			
			*(double*)((int*)Plugin + 26 /* Class field offset: 0x68*/) = Brightness;
			*(double*)((int*)Plugin + 28 /* Class field offset: 0x70*/) = ((Contrast + 100) / 100);
			*(double*)((int*)Plugin + 30 /* Class field offset: 0x78*/) = (Gamma / 100);
			*((int*)Plugin + 34 /* Class field offset: 0x88*/) = -Rotation;
			*((int*)Plugin + 32 /* Class field offset: 0x80*/) = Deinterlace;
			*((int*)Plugin + 33 /* Class field offset: 0x84*/) = DeinterlaceReverse;
			*((int*)Plugin + 14 /* Class field offset: 0x38*/) = crop;
			*((int*)Plugin + 15 /* Class field offset: 0x3C*/) = x;
			*((int*)Plugin + 16 /* Class field offset: 0x40*/) = y;
			*((int*)Plugin + 17 /* Class field offset: 0x44*/) = w;
			*((int*)Plugin + 18 /* Class field offset: 0x48*/) = h;
			
		}

		/// <summary>
		/// Local contrast settings are stored unscaled and unchecked. Active is an int at 0x8C,
		/// Dens a double at 0x90 and Size an int at 0x98.
		/// </summary>
		public unsafe void FrameAveragerSetCLAHEParameter(int Active, double Dens, int Size)
		{
			
			*((int*)Plugin + 35 /* Class field offset: 0x8C*/) = Active;
			*(double*)((int*)Plugin + 36 /* Class field offset: 0x90*/) = Dens;
			*((int*)Plugin + 38 /* Class field offset: 0x98*/) = Size;
			
		}

		/// <summary>
		/// Sets the flag at 0x20 to 1 and frees nothing.
		/// </summary>
		public unsafe void Release()
		{
			PluginFAState* plugin = this.Plugin;
			if (plugin != null)
			{
				*((int*)plugin + 8 /* Class field offset: 0x20*/) = 1;
			}

		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both paths end in DestroyPlugin, so native memory is released on either route.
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
			// Keeps the finalizer from running DestroyPlugin again after an explicit Dispose.
			GC.SuppressFinalize(this);
		}

		~FrameAverager()
		{
			this.Dispose(false);
		}
		// Events
		public event EventHandler ScanUpdated
		{
			// Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
			// subscriber.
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
			// The local copy means a concurrent remove cannot leave a null delegate between the
			// check and the call.
			EventHandler valueLocal1 = this.Scanupdatedevent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}

		public event EventHandler ThumbFrameUpdated
		{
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
			EventHandler valueLocal1 = this.ThumbFrameUpdatedEvent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}

		public event EventHandler AverageFrameUpdated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.averageFrameUpdatedEvent = (EventHandler)Delegate.Combine(this.averageFrameUpdatedEvent, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.averageFrameUpdatedEvent = (EventHandler)Delegate.Remove(this.averageFrameUpdatedEvent, value);
			}
		}

		[SpecialName]
		protected void raise_AverageFrameUpdated(object value0, EventArgs value1)
		{
			EventHandler valueLocal1 = this.averageFrameUpdatedEvent;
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


		public opencveventhandler saveeventhandler;
		private unsafe PluginFAState* Plugin;
		private string VideoFileName;
		private int max_frames;
        private EventHandler Scanupdatedevent;
        private EventHandler ThumbFrameUpdatedEvent;
        private EventHandler averageFrameUpdatedEvent;
        private EventHandler SaveUpdatedEvent;

	}
}
