/*
 * Wraps a native block of 0xe8 bytes that Module1 routines read, so managed callers can set
 * image-adjustment fields, request thumbnails and receive ExportUpdated and ThumbFrameUpdated
 * events. The constructor stores a holder at offset 4 that wraps a GCHandle to this instance. Each
 * thumb call stores a new holder for saveeventhandler in slot 0 and then hands the block to
 * Module1. The Invoke methods read slot 0 back to build the event sender. FreeNative zeros Plugin,
 * and GetFPS, the thumb, Invoke and parameter methods then have no block to use, since they
 * dereference Plugin without a zero check.
 */
namespace opencvewf
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Slot 0 and offset 4 each hold a pointer to a small holder, and FreeNative frees both of
    /// them.
    /// </summary>
    public class ImageManipulator : IDisposable
    {
        private EventHandler thumbFrameUpdatedHandler = null;
        private EventHandler exportUpdatedHandler = null;
        /// <summary>
        /// Start of the native block: slot 0 holds the current event-handler holder and offset 4
        /// holds the holder for this instance. The other offsets are fields written by the setters
        /// and passed to Module1.
        /// </summary>
        private unsafe PluginIMState* Plugin;
        /// <summary>
        /// Every thumb call wraps this object in a new GCHandle and stores that handle's holder in
        /// slot 0.
        /// </summary>
        public opencveventhandler saveeventhandler = new opencveventhandler();
        private int max_frames;
        private string VideoFileName;

        /// <summary>
        /// Slot 0 is zeroed straight after malloc because ReleaseEventHandlerHolder and FreeNative
        /// treat any nonzero slot 0 as a holder to free.
        /// </summary>
        public unsafe ImageManipulator()
        {
            ImageManipulatorHolder* holder;
            this.Plugin = (PluginIMState*) Module1.malloc(0xe8);
            *((IntPtr*) this.Plugin) = IntPtr.Zero;
            // If Module1.@new returns zero, no handle is allocated and offset 4 gets zero, which
            // FreeNative then skips.
            ImageManipulatorHolder* pointer = (ImageManipulatorHolder*) Module1.@new(4);
            // done stays false only if GCHandle.Alloc or the store throws. The finally block then
            // deletes the holder so it is not leaked while the exception propagates.
            bool done = false;
            try
            {
                if (((IntPtr) pointer) != IntPtr.Zero)
                {
                    // The GCHandle keeps this instance from being collected while the holder
                    // refers to it, until FreeNative frees the handle.
                    IntPtr ptr = (IntPtr) GCHandle.Alloc(this);
                    *((IntPtr*) pointer) = ptr;
                    holder = pointer;
                    done = true;
                }
                else
                {
                    holder = (ImageManipulatorHolder*) 0;
                    done = true;
                }
            }
            finally
            {
                if (!done)
                {
                    Module1.delete(pointer);
                }
            }
            *((ImageManipulatorHolder**) (((IntPtr) this.Plugin) + 4)) = holder;
        }

        private void Destroy()
        {
            this.FreeNative();
        }

        /// <summary>
        /// Module1.ImageManipulatorFree receives the block before the pointer slots at offsets 4
        /// and 0 are deleted. Nothing runs when Plugin is zero, and Plugin is cleared once the
        /// slots are deleted.
        /// </summary>
        private unsafe void FreeNative()
        {
            if (((IntPtr) this.Plugin) == IntPtr.Zero)
            {
                return;
            }
            // Offset 4 is freed before slot 0, and each read is guarded by its own zero check.
            Module1.ImageManipulatorFree(this.Plugin);
            IntPtr ptr;
            PluginIMState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                ptr = *((IntPtr*) (((IntPtr) plugin) + 4));
                if (ptr != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr.ToPointer());
                    Module1.delete((ImageManipulatorHolder*) ptr.ToPointer());
                }
            }
            PluginIMState* state2 = this.Plugin;
            IntPtr ptr2;
            if (((IntPtr) state2) != IntPtr.Zero)
            {
                ptr2 = *((IntPtr*) state2);
                if (ptr2 != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr2.ToPointer());
                    Module1.delete((ImageManipulatorHolder*) ptr2.ToPointer());
                }
            }
            // With Plugin zero, a second Dispose or Destroy returns at the first check and frees
            // nothing twice.
            this.Plugin = (PluginIMState*) 0;
        }

        /// <summary>
        /// Reads the int at 0x1c and accepts it only from 1 to 99. For example, 0 and 120 both give
        /// 30, while 25 is returned as is.
        /// </summary>
        public unsafe int GetFPS()
        {
            int num = *((int*) (((IntPtr) this.Plugin) + 0x1c));
            if ((num > 0) && (num < 100))
            {
                return num;
            }
            return 30;
        }

        /// <summary>
        /// Frees the handle and deletes the holder that the last thumb call left in slot 0, before
        /// the next one takes its place.
        /// </summary>
        private unsafe void ReleaseEventHandlerHolder()
        {
            IntPtr ptr = *((IntPtr*) this.Plugin);
            if (ptr != IntPtr.Zero)
            {
                PInvokes.FreeGCHandle(ptr.ToPointer());
                Module1.delete((EventHandlerHolder*) ptr.ToPointer());
            }
        }

        /// <summary>
        /// Stores a new saveeventhandler holder in slot 0 and Position at 0x48, widened to a 64-bit
        /// value. Both writes happen before Module1.ImageManipulatorGetThumb receives the block.
        /// </summary>
        public unsafe void GetThumb(int Position)
        {
            EventHandlerHolder* holder;
            // Built with the same allocate-then-wrap pattern as the constructor, so a zero from
            // Module1.@new leaves slot 0 zero.
            EventHandlerHolder* pointer = (EventHandlerHolder*) Module1.@new(4);
            bool done = false;
            try
            {
                if (((IntPtr) pointer) != IntPtr.Zero)
                {
                    IntPtr ptr = (IntPtr) GCHandle.Alloc(this.saveeventhandler);
                    *((IntPtr*) pointer) = ptr;
                    holder = pointer;
                    done = true;
                }
                else
                {
                    holder = (EventHandlerHolder*) 0;
                    done = true;
                }
            }
            finally
            {
                if (!done)
                {
                    Module1.delete(pointer);
                }
            }
            // The old holder is released only after the new one is fully built, so a throw while
            // allocating the handle leaves the previous slot 0 in place. The release must come
            // before the store below, or the old holder would be overwritten and never freed.
            this.ReleaseEventHandlerHolder();
            *((EventHandlerHolder**) this.Plugin) = holder;
            *((long*) (((IntPtr) this.Plugin) + 0x48)) = Position;
            Module1.ImageManipulatorGetThumb(this.Plugin);
        }

        /// <summary>
        /// Same holder setup as GetThumb, but the position at 0x48 keeps its previous value before
        /// Module1.ImageManipulatorNextThumb runs.
        /// </summary>
        public unsafe void NextThumb()
        {
            EventHandlerHolder* holder;
            EventHandlerHolder* pointer = (EventHandlerHolder*) Module1.@new(4);
            bool done = false;
            try
            {
                if (((IntPtr) pointer) != IntPtr.Zero)
                {
                    IntPtr ptr = (IntPtr) GCHandle.Alloc(this.saveeventhandler);
                    *((IntPtr*) pointer) = ptr;
                    holder = pointer;
                    done = true;
                }
                else
                {
                    holder = (EventHandlerHolder*) 0;
                    done = true;
                }
            }
            finally
            {
                if (!done)
                {
                    Module1.delete(pointer);
                }
            }
            // Release the old holder before overwriting slot 0, for the same reason as in
            // GetThumb.
            this.ReleaseEventHandlerHolder();
            *((EventHandlerHolder**) this.Plugin) = holder;
            Module1.ImageManipulatorNextThumb(this.Plugin);
        }

        /// <summary>
        /// Same holder setup as GetThumb, then Module1.ImageManipulatorFilterThumb runs. The
        /// position at 0x48 is left unchanged.
        /// </summary>
        public unsafe void FilterThumb()
        {
            // Each thumb call builds its own holder, so two calls never share one GCHandle.
            EventHandlerHolder* holder;
            EventHandlerHolder* pointer = (EventHandlerHolder*) Module1.@new(4);
            bool done = false;
            try
            {
                if (((IntPtr) pointer) != IntPtr.Zero)
                {
                    IntPtr ptr = (IntPtr) GCHandle.Alloc(this.saveeventhandler);
                    *((IntPtr*) pointer) = ptr;
                    holder = pointer;
                    done = true;
                }
                else
                {
                    holder = (EventHandlerHolder*) 0;
                    done = true;
                }
            }
            finally
            {
                if (!done)
                {
                    Module1.delete(pointer);
                }
            }
            this.ReleaseEventHandlerHolder();
            *((EventHandlerHolder**) this.Plugin) = holder;
            Module1.ImageManipulatorFilterThumb(this.Plugin);
        }

        /// <summary>
        /// Reads slot 0 as an int. When it is nonzero, Module1.GetEventHandler turns it into the
        /// sender. When it is zero, subscribers get a null sender, as they do before any thumb call
        /// has stored a holder.
        /// </summary>
        public unsafe void InvokeThumbFrameUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            // The handler is copied to a local, so a remove on another thread between the null
            // test and the call cannot leave a null delegate to invoke.
            handler = this.thumbFrameUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Builds its sender the same way as InvokeThumbFrameUpdate, but raises ExportUpdated.
        /// </summary>
        public unsafe void InvokeSaveUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.exportUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Some arguments are rescaled before they are stored. Contrast becomes (Contrast + 100) /
        /// 100, so -100 gives 0, 0 gives 1 and 50 gives 1.5. Gamma is divided by 100, so 150 gives
        /// 1.5. Rotation is stored negated, so 90 becomes -90. Brightness, the deinterlace ints and
        /// the crop values are copied unchanged. 120 is 0x78 and 60 is 0x3c, so the crop flag and
        /// rectangle sit in order at 0x30, 0x34, 0x38, 0x3c and 0x40.
        /// </summary>
        public unsafe void ImageManipulatorSetParameter(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, int crop, int x, int y, int w, int h)
        {
            *((double*) (((IntPtr) this.Plugin) + 0x58)) = Brightness;
            *((double*) (((IntPtr) this.Plugin) + 0x60)) = (Contrast + 100.0) / 100.0;
            *((double*) (((IntPtr) this.Plugin) + 0x68)) = ((double) Gamma) / 100.0;
            *((int*) (((IntPtr) this.Plugin) + 120)) = -Rotation;
            *((int*) (((IntPtr) this.Plugin) + 0x70)) = Deinterlace;
            *((int*) (((IntPtr) this.Plugin) + 0x74)) = DeinterlaceReverse;
            *((int*) (((IntPtr) this.Plugin) + 0x30)) = crop;
            *((int*) (((IntPtr) this.Plugin) + 0x34)) = x;
            *((int*) (((IntPtr) this.Plugin) + 0x38)) = y;
            *((int*) (((IntPtr) this.Plugin) + 60)) = w;
            *((int*) (((IntPtr) this.Plugin) + 0x40)) = h;
        }

        /// <summary>
        /// Stores the three values unchanged at 0x80, 0x88 and 0x90. Nothing here checks their
        /// ranges.
        /// </summary>
        public unsafe void ImageManipulatorSetCLAHEParameter(int Active, double Dens, int Size)
        {
            *((int*) (((IntPtr) this.Plugin) + 0x80)) = Active;
            *((double*) (((IntPtr) this.Plugin) + 0x88)) = Dens;
            *((int*) (((IntPtr) this.Plugin) + 0x90)) = Size;
        }

        /// <summary>
        /// Only sets the int at 0x18 to 1 and frees nothing. Unlike the setters above, it checks
        /// Plugin, so a call after Dispose does nothing.
        /// </summary>
        public unsafe void Release()
        {
            PluginIMState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x18)) = 1;
            }
        }

        /// <summary>
        /// FreeNative runs whatever the value of disposing. It returns at once when Plugin is
        /// already zero, so a repeated call does nothing.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.FreeNative();
            }
            else
            {
                this.FreeNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlike InvokeSaveUpdate, the caller passes the sender and args directly, and slot 0 is
        /// not read.
        /// </summary>
        protected void raise_ExportUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.exportUpdatedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected void raise_ThumbFrameUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.thumbFrameUpdatedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// With MethodImplOptions.Synchronized, add and remove lock on this instance, so concurrent
        /// subscriptions do not lose each other's Combine or Remove.
        /// </summary>
        public event EventHandler ExportUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.exportUpdatedHandler = (EventHandler) Delegate.Combine(this.exportUpdatedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.exportUpdatedHandler = (EventHandler) Delegate.Remove(this.exportUpdatedHandler, value);
            }
        }

        public event EventHandler ThumbFrameUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.thumbFrameUpdatedHandler = (EventHandler) Delegate.Combine(this.thumbFrameUpdatedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.thumbFrameUpdatedHandler = (EventHandler) Delegate.Remove(this.thumbFrameUpdatedHandler, value);
            }
        }
    }
}
