/*
 * Wraps a native motion-deblur routine behind a 72-byte state block from malloc. The constructor
 * fills the block's first two 4-byte slots with roots: 0x4 holds a GC handle to this object and
 * 0x0 one to saveeventhandler. DeblurThumb swaps in a fresh 0x0 root, writes the filter and blur
 * settings after the two slots and calls native code, while InvokeThumbFrameUpdate raises
 * ThumbFrameUpdated with a sender looked up through that root. Dispose or the finalizer releases
 * both roots and clears Plugin.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace opencvewf
{
	public class MotionDeblur : IDisposable
	{

        // Methods
		public unsafe MotionDeblur()
		{
			this.saveeventhandler = new opencveventhandler();
			this.Plugin = (PluginMDBLState*)PInvokes.malloc(72u);
			// The owner root keeps this object reachable from the block until DestroyPlugin frees
			// the handle; if allocating the handle throws, the root is deleted and the exception
			// passes on.
			MotionDeblurRoot* ownerPtr = (MotionDeblurRoot*)PInvokes.op_New(4u);
			MotionDeblurRoot* ownerRoot;
			
			try
			{
				if (ownerPtr != null)
				{
					GCHandle target = GCHandle.Alloc(this);
					IntPtr ptr = GCHandle.ToIntPtr(target);
					(*(void**)ownerPtr) = ptr.ToPointer();
					ownerRoot = ownerPtr;
				}
				else
				{
					ownerRoot = null;
				}
			}
			catch
			{
				PInvokes.op_Delete(ownerPtr);
				throw;
			}
			*(MotionDeblurRoot**)((int*)Plugin + 1 /* Class field offset: 0x4*/) = ownerRoot;
			// Slot 0x0 is filled here as well, so DeblurThumb finds either a root or null to
			// release.
			EventHandlerRoot* rootPtr = (EventHandlerRoot*)PInvokes.op_New(4u);
			EventHandlerRoot* handlerRoot;
			
			try
			{
				if (rootPtr != null)
				{
					GCHandle target2 = GCHandle.Alloc(this.saveeventhandler);
					IntPtr ptr2 = GCHandle.ToIntPtr(target2);
					(*(void**)rootPtr) = ptr2.ToPointer();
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
			*(EventHandlerRoot**)Plugin = handlerRoot;
		}

		private void FinalizePlugin()
		{
			this.DestroyPlugin();
		}
		/// <summary>
		/// The handle is freed through the root before op_Delete removes the root itself, so these
		/// two calls cannot swap.
		/// </summary>
		private static unsafe void ReleaseRoot(void* root)
		{
			PInvokes.FreeGCHandle(root);
			PInvokes.op_Delete(root);
		}
		private unsafe void DestroyPlugin()
		{
			PluginMDBLState* plugin = this.Plugin;
			if (plugin != null)
			{
				if (*((uint*)plugin + 1 /* Class field offset: 0x4*/) != 0)
				{
					ReleaseRoot((void*)*((uint*)plugin + 1 /* Class field offset: 0x4*/));
				}
			}
			PluginMDBLState* plugin1 = this.Plugin;
			if (plugin1 != null)
			{
				if (*(uint*)plugin1 != 0)
				{
					ReleaseRoot((void*)*(uint*)plugin1);
				}
			}
			this.Plugin = null;
			
		}

		public unsafe void DeblurThumb(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, double length, double rotation, double blursnr)
		{
			// The new root is built before the old one is released, so a throw here leaves slot
			// 0x0 unchanged.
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
			if (*(EventHandlerRoot**)Plugin != null)
			{
				ReleaseRoot(*(EventHandlerRoot**)Plugin);
			}
			*(EventHandlerRoot**)Plugin = handlerRoot;
			*(double*)((int*)Plugin + 2 /* Class field offset: 0x8*/) = Brightness;
			*(double*)((int*)Plugin + 4 /* Class field offset: 0x10*/) = ((Contrast + 100) / 100);
			*(double*)((int*)Plugin + 6 /* Class field offset: 0x18*/) = (Gamma / 100);
			*((int*)Plugin + 10 /* Class field offset: 0x28*/) = -Rotation;
			*((int*)Plugin + 8 /* Class field offset: 0x20*/) = Deinterlace;
			*((int*)Plugin + 9 /* Class field offset: 0x24*/) = DeinterlaceReverse;
			*(double*)((int*)Plugin + 12 /* Class field offset: 0x30*/) = length;
			*(double*)((int*)Plugin + 16 /* Class field offset: 0x40*/) = rotation;
			*((int*)Plugin + 14 /* Class field offset: 0x38*/) = (int)blursnr;
			
			
			// The settings above are stored converted: Contrast 20 becomes a factor of 1.2, Gamma
			// 150 becomes 1.5, Rotation is negated, and blursnr is truncated, 12.7 giving 12.
			PInvokes.MotionDeblurDeblurThumb(Plugin);
		}

		public void Release()
		{
		}

		public unsafe void InvokeThumbFrameUpdate()
		{
			// Slot 0x0 is read as a 32-bit value, matching the 4-byte roots, and the sender is
			// resolved from that root.
			int handlerRoot = *(int*)Plugin;
			object sender = PInvokes.GetGCHandleTarget(handlerRoot);
			EventArgs args = new EventArgs();
			EventHandler handler = ThumbFrameUpdatedEvent;
			if (handler != null)
			{
				handler.Invoke(sender, args);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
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

		~MotionDeblur()
		{
			this.Dispose(false);
		}
		// Events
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
			// Copying to a local first keeps a concurrent remove from nulling the field between
			// the check and the call.
			EventHandler valueLocal1 = this.ThumbFrameUpdatedEvent;
			if (valueLocal1 != null)
			{
				valueLocal1(value0, value1);
			}
		}


		public opencveventhandler saveeventhandler;

		private EventHandler ThumbFrameUpdatedEvent;

		private unsafe PluginMDBLState* Plugin;

		private Bitmap BlurFrame;

	}
}
