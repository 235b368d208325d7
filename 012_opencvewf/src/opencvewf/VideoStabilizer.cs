/*
 * Wraps a 60-byte native block used for video stabilization. Its start has the same layout as the
 * other two wrappers: slot 0 holds an event-handler holder whose int value the Invoke methods turn
 * into a sender, and offset 4 holds a holder with a GCHandle to this instance. The flag and size
 * setters each write a single int and do nothing when Plugin is zero, so calls after disposal are
 * ignored. FreeNative releases both holders and zeros Plugin, and the Invoke methods read slot 0
 * without checking Plugin.
 */
namespace opencvewf
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class VideoStabilizer : IDisposable
    {
        private EventHandler gotFrameStabilizedHandler = null;
        private EventHandler saveStabilizedProgressHandler = null;
        private EventHandler stabilizerAnalysingUpdatedHandler = null;
        public opencveventhandler saveeventhandler = new opencveventhandler();
        /// <summary>
        /// Start of the 60-byte block. The setters below write the ints at 0x18, 0x20, 0x24 and 40.
        /// </summary>
        private unsafe PluginVSState* Plugin;
        private string VideoFileName;
        private int k_max_frames;
        private int max_frames;

        public unsafe VideoStabilizer()
        {
            VideoStabilizerHolder* holder;
            // 60 bytes covers every field written here, the last being the int at offset 40
            // (0x28), which ends at byte 44.
            this.Plugin = (PluginVSState*) Module1.malloc(60);
            *((IntPtr*) this.Plugin) = IntPtr.Zero;
            // A zero from Module1.@new leaves offset 4 zero, and FreeNative then skips it.
            VideoStabilizerHolder* pointer = (VideoStabilizerHolder*) Module1.@new(4);
            // done stays false only if wrapping this instance throws, and the finally block then
            // deletes the holder.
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
                    holder = (VideoStabilizerHolder*) 0;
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
            *((VideoStabilizerHolder**) (((IntPtr) this.Plugin) + 4)) = holder;
        }

        private void Destroy()
        {
            this.FreeNative();
        }

        /// <summary>
        /// Frees offset 4, then slot 0, then zeros Plugin. Each step checks for zero first, so a
        /// repeated call does nothing.
        /// </summary>
        private unsafe void FreeNative()
        {
            IntPtr ptr;
            PluginVSState* plugin = this.Plugin;
            IntPtr ptr2;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                ptr = *((IntPtr*) (((IntPtr) plugin) + 4));
                if (ptr != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr.ToPointer());
                    Module1.delete((VideoStabilizerHolder*) ptr.ToPointer());
                }
            }
            if (((IntPtr) ( this.Plugin )) != IntPtr.Zero)
            {
                ptr2 = *((IntPtr*) this.Plugin);
                if (ptr2 != IntPtr.Zero)
                {
                    PInvokes.FreeGCHandle(ptr2.ToPointer());
                    Module1.delete((VideoStabilizerHolder*) ptr2.ToPointer());
                }
            }
            this.Plugin = (PluginVSState*) 0;
        }

        /// <summary>
        /// Pause and UnPause switch the same int at 0x20 between 1 and 0.
        /// </summary>
        public unsafe void Pause()
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x20)) = 1;
            }
        }

        public unsafe void UnPause()
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x20)) = 0;
            }
        }

        /// <summary>
        /// StabilizeON and StabilizeOFF switch the int at 0x24 between 1 and 0, the same way Pause
        /// works at 0x20.
        /// </summary>
        public unsafe void StabilizeON()
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x24)) = 1;
            }
        }

        public unsafe void StabilizeOFF()
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x24)) = 0;
            }
        }

        /// <summary>
        /// Stored unchanged at offset 40 (0x28), right after the stabilize flag. Nothing here
        /// checks the value, so a negative size is written as is.
        /// </summary>
        public unsafe void CropSizeChange(int CropBorderSize)
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 40)) = CropBorderSize;
            }
        }

        /// <summary>
        /// Raises StabilizerAnalysingUpdated with a sender that Module1.GetEventHandler builds from
        /// the int in slot 0. The handler is copied to a local first, so a concurrent remove cannot
        /// null it between the check and the call.
        /// </summary>
        public unsafe void InvokeProcessUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.stabilizerAnalysingUpdatedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Builds its sender from slot 0 in the same way as InvokeProcessUpdate, raising
        /// GotFrameStabilized.
        /// </summary>
        public unsafe void InvokeFrameUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.gotFrameStabilizedHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Same sender lookup, raising SaveStabilizedProgress.
        /// </summary>
        public unsafe void InvokeSaveStabilizedUpdate()
        {
            object target;
            EventHandler handler;
            EventArgs args = new EventArgs();
            int num = *((int*) this.Plugin);
            target = (num != 0) ? Module1.GetEventHandler(num) : null;
            handler = this.saveStabilizedProgressHandler;
            if (handler != null)
            {
                handler(target, args);
            }
        }

        /// <summary>
        /// Writes 1 at 0x18, the same offset the other two wrappers use in Release, and frees
        /// nothing.
        /// </summary>
        public unsafe void Release()
        {
            PluginVSState* plugin = this.Plugin;
            if (((IntPtr) plugin) != IntPtr.Zero)
            {
                *((int*) (((IntPtr) plugin) + 0x18)) = 1;
            }
        }

        /// <summary>
        /// FreeNative runs whatever the value of disposing and returns at once when Plugin is
        /// already zero.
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
        /// The caller supplies the sender here, and slot 0 is not consulted.
        /// </summary>
        protected void raise_GotFrameStabilized(object value0, EventArgs value1)
        {
            EventHandler handler = this.gotFrameStabilizedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected void raise_SaveStabilizedProgress(object value0, EventArgs value1)
        {
            EventHandler handler = this.saveStabilizedProgressHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        protected void raise_StabilizerAnalysingUpdated(object value0, EventArgs value1)
        {
            EventHandler handler = this.stabilizerAnalysingUpdatedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        /// <summary>
        /// Synchronized accessors lock on this instance, so concurrent subscriptions to any of the
        /// three events cannot overwrite each other's Combine or Remove result.
        /// </summary>
        public event EventHandler GotFrameStabilized
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.gotFrameStabilizedHandler = (EventHandler) Delegate.Combine(this.gotFrameStabilizedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.gotFrameStabilizedHandler = (EventHandler) Delegate.Remove(this.gotFrameStabilizedHandler, value);
            }
        }

        public event EventHandler SaveStabilizedProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.saveStabilizedProgressHandler = (EventHandler) Delegate.Combine(this.saveStabilizedProgressHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.saveStabilizedProgressHandler = (EventHandler) Delegate.Remove(this.saveStabilizedProgressHandler, value);
            }
        }

        public event EventHandler StabilizerAnalysingUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.stabilizerAnalysingUpdatedHandler = (EventHandler) Delegate.Combine(this.stabilizerAnalysingUpdatedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.stabilizerAnalysingUpdatedHandler = (EventHandler) Delegate.Remove(this.stabilizerAnalysingUpdatedHandler, value);
            }
        }
    }
}
