/*
 * Wraps a native block of 0xc0 bytes used for super-resolution work. The constructor stores a
 * holder at offset 4 that wraps a GCHandle to this instance, zeros slot 0, and sets the int at
 * 0xa8 to 20. SuperResoluterSetParameter then writes every numeric field of the block unchanged,
 * and Release sets the flag at 0x18. Four Invoke methods turn the int in slot 0 into a sender and
 * each raise their own event. FreeNative frees the holders at offset 4 and slot 0 and zeros
 * Plugin. Unlike the image wrapper, it makes no Module1 call first.
 */
namespace opencvewf
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class SuperResoluter : IDisposable
    {
        private EventHandler thumbFrameUpdatedHandler = null;
        private EventHandler lrFrameUpdatedHandler = null;
        private EventHandler srFrameUpdatedHandler = null;
        private EventHandler exportUpdatedHandler = null;
        public int h;
        /// <summary>
        /// Same start layout as the image wrapper: slot 0 for an event-handler holder and offset 4
        /// for this instance's holder.
        /// </summary>
        private unsafe PluginSRState* Plugin;
        public opencveventhandler saveeventhandler = new opencveventhandler();
        private int max_frames;
        private string VideoFileName;
        public int w;
        public int x;
        public int y;

        public unsafe SuperResoluter()
        {
            SuperResoluterHolder* holder;
            // Slot 0 starts zeroed, so FreeNative skips it and the Invoke methods pass a null
            // sender until a holder is stored there.
            this.Plugin = (PluginSRState*) Module1.malloc(0xc0);
            *((IntPtr*) this.Plugin) = IntPtr.Zero;
            SuperResoluterHolder* pointer = (SuperResoluterHolder*) Module1.@new(4);
            // done stays false only when wrapping this instance throws, and the finally block then
            // deletes the holder instead of leaking it.
            bool done = false;
            try
            {
                if (((IntPtr) pointer) != IntPtr.Zero)
                {
                    IntPtr ptr = (IntPtr) GCHandle.Alloc(this);
                    *((IntPtr*) pointer) = ptr;
                    holder = pointer;
                    done = true;
                }
                else
                {
                    holder = (SuperResoluterHolder*) 0;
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
            *((SuperResoluterHolder**) (((IntPtr) this.Plugin) + 4)) = holder;
            *((int*) (((IntPtr) this.Plugin) + 0xa8)) = 20;
        }

        private void Destroy()
        {
            this.FreeNative();
        }

        /// <summary>
        /// Frees the GCHandle and holder at offset 4, then the ones at slot 0, then zeros Plugin.
        /// Each step checks for zero first, so a second call finds Plugin zero and does nothing.
        /// </summary>
        private unsafe void FreeNative()
        {
            IntPtr ptr;
            PluginSRState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                ptr = *((IntPtr*) (((IntPtr) plugin) + 4));
                if (ptr != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr.ToPointer());
                    Module1.delete((SuperResoluterHolder*) ptr.ToPointer());
                }
            }
            PluginSRState* state2 = this.Plugin;
            IntPtr ptr2;
            if (((IntPtr) state2) != IntPtr.Zero)
            {
                ptr2 = *((IntPtr*) state2);
                if (ptr2 != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr2.ToPointer());
                    Module1.delete((SuperResoluterHolder*) ptr2.ToPointer());
                }
            }
            this.Plugin = (PluginSRState*) 0;
        }

        /// <summary>
        /// Raises ExportUpdated with a sender that Module1.GetEventHandler builds from the int in
        /// slot 0. The local copy of the handler keeps a concurrent unsubscribe from nulling it
        /// after the check.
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
        /// Builds its sender the same way as InvokeSaveUpdate, but raises ThumbFrameUpdated.
        /// </summary>
        public unsafe void InvokeThumbFrameUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.thumbFrameUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// LRFrameUpdated and SRFrameUpdated get the same slot-0 sender, so subscribers tell them
        /// apart only by which event fired.
        /// </summary>
        public unsafe void InvokeLRFrameUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.lrFrameUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Builds its sender the same way as the other Invoke methods, raising SRFrameUpdated.
        /// </summary>
        public unsafe void InvokeSRFrameUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.srFrameUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Copies every argument unchanged, unlike ImageManipulatorSetParameter, which rescales
        /// some. The field order differs from the parameter order. 100 is 0x64, 120 is 0x78 and 160
        /// is 0xa0, so the ints run from 0x5c to 0x6c, the doubles from 0x70 to 0x80, and the
        /// deinterlace pair sits at 0xa0 and 0xa4. FrameLength goes to 0xa8, replacing the
        /// constructor's 20. The rectangle goes to 0x30 through 60 (0x3c), and Crop goes to 180
        /// (0xb4).
        /// </summary>
        public unsafe void SuperResoluterSetParameter(int Scale, int Iteration, int Temporal, int Kernelsize, int BlurKernelsize, double Lambda, double Alpha, double Tau, int Deinterlace, int DeinterlaceReverse, int Crop, int x, int y, int w, int h, int FrameLength)
        {
            *((int*) ( ( (IntPtr) this.Plugin ) + 0x5c)) = Scale;
            *((int*) (((IntPtr) this.Plugin) + 0x60)) = Iteration;
            *((int*) (((IntPtr) this.Plugin) + 100)) = Temporal;
            *((int*) (((IntPtr) this.Plugin) + 0x68)) = Kernelsize;
            *((int*) (((IntPtr) this.Plugin) + 0x6c)) = BlurKernelsize;
            *((double*) (((IntPtr) this.Plugin) + 0x70)) = Lambda;
            *((double*) (((IntPtr) this.Plugin) + 120)) = Alpha;
            *((double*) (((IntPtr) this.Plugin) + 0x80)) = Tau;
            *((int*) (((IntPtr) this.Plugin) + 160)) = Deinterlace;
            *((int*) (((IntPtr) this.Plugin) + 0xa4)) = DeinterlaceReverse;
            *((int*) (((IntPtr) this.Plugin) + 0xa8)) = FrameLength;
            *((int*) (((IntPtr) this.Plugin) + 0x30)) = x;
            *((int*) (((IntPtr) this.Plugin) + 0x34)) = y;
            *((int*) (((IntPtr) this.Plugin) + 0x38)) = w;
            *((int*) (((IntPtr) this.Plugin) + 60)) = h;
            *((int*) (((IntPtr) this.Plugin) + 180)) = Crop;
        }

        /// <summary>
        /// Sets only the int at 0x18 and frees nothing. The zero check lets it run after Dispose
        /// without effect.
        /// </summary>
        public unsafe void Release()
        {
            PluginSRState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x18)) = 1;
            }
        }

        /// <summary>
        /// FreeNative runs on both branches and returns at once once Plugin is zero.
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
        /// The raise_ methods take the sender from the caller rather than from slot 0.
        /// </summary>
        protected void raise_ExportUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.exportUpdatedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected void raise_LRFrameUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.lrFrameUpdatedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected void raise_SRFrameUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.srFrameUpdatedHandler;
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
        /// Synchronized accessors lock on this instance, so concurrent add and remove calls on any
        /// of the four events are serialized.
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

        public event EventHandler LRFrameUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.lrFrameUpdatedHandler = (EventHandler) Delegate.Combine(this.lrFrameUpdatedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.lrFrameUpdatedHandler = (EventHandler) Delegate.Remove(this.lrFrameUpdatedHandler, value);
            }
        }

        public event EventHandler SRFrameUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.srFrameUpdatedHandler = (EventHandler) Delegate.Combine(this.srFrameUpdatedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.srFrameUpdatedHandler = (EventHandler) Delegate.Remove(this.srFrameUpdatedHandler, value);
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
