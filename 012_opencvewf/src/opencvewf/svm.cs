/*
 * Wraps a natively allocated PluginSVMState block that Module1.SVMThumb reads, following the same
 * handle-cell scheme as DeWarp. The constructor stores GCHandle cells for this instance and for
 * saveeventhandler in the block. SVMThumb replaces the gc cell, writes converted image settings
 * and calls the native routine. InvokeThumbFrameUpdate raises ThumbFrameUpdated with a sender
 * looked up from that cell, and Dispose frees both handles.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace opencvewf
{
    public class SVM : IDisposable
    {
        public opencveventhandler saveeventhandler;
        private unsafe PluginSVMState* Plugin;
        private Bitmap BlurFrame;

        public event EventHandler ThumbFrameUpdated;

        public unsafe SVM()
        {
            saveeventhandler = new opencveventhandler();
            // Every method except ReleaseHandles dereferences the block without checking, so this
            // allocation must succeed.
            Plugin = (PluginSVMState*)Module1.malloc(64u);
            Plugin->gc_event = NewHandleCell(this);
            Plugin->gc = NewHandleCell(saveeventhandler);
        }

        private static unsafe IntPtr NewHandleCell(object target)
        {
            // A null allocation skips the GCHandle and yields IntPtr.Zero, which ReleaseHandleCell
            // ignores.
            IntPtr* cell = (IntPtr*)Module1.@new(4u);
            bool done = false;
            try
            {
                if (cell != null)
                {
                    *cell = GCHandle.ToIntPtr(GCHandle.Alloc(target));
                }
                done = true;
            }
            finally
            {
                // This is reached only when GCHandle.Alloc threw. The cell is deleted and the
                // exception propagates.
                if (!done)
                {
                    Module1.delete((void*)cell);
                }
            }
            return new IntPtr(cell);
        }

        /// <summary>
        /// Frees the GCHandle in a cell made by NewHandleCell, deletes the cell and clears the
        /// field, so a second release finds nothing. A zero field is skipped.
        /// </summary>
        private static unsafe void ReleaseHandleCell(ref IntPtr cell)
        {
            if ((void*)cell == null)
            {
                return;
            }
            GCHandle.FromIntPtr(*(IntPtr*)cell.ToPointer()).Free();
            Module1.delete((void*)cell);
            cell = IntPtr.Zero;
        }

        /// <summary>
        /// Zeroing each field after its release makes a repeated call do nothing.
        /// </summary>
        private unsafe void ReleaseHandles()
        {
            if (Plugin != null)
            {
                ReleaseHandleCell(ref Plugin->gc_event);
            }
            if (Plugin != null)
            {
                ReleaseHandleCell(ref Plugin->gc);
            }
        }

        public unsafe void SVMThumb(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse)
        {
            // The old handle is freed before the new cell is stored, so the block always ends up
            // with one live gc cell.
            ReleaseHandleCell(ref Plugin->gc);
            Plugin->gc = NewHandleCell(saveeventhandler);
            Plugin->Brightness = Brightness;
            // Turns the contrast offset into a multiplier (0 gives 1.0, 50 gives 1.5). Gamma is
            // divided by a hundred (150 gives 1.5), and Rotation is negated (90 gives -90).
            Plugin->Contrast = (Contrast + 100.0) / 100.0;
            Plugin->Gamma = Gamma / 100.0;
            Plugin->Rotation = -Rotation;
            Plugin->Deinterlace = Deinterlace;
            Plugin->DeinterlaceReverse = DeinterlaceReverse;
            Module1.SVMThumb(Plugin);
        }

        public unsafe void InvokeThumbFrameUpdate()
        {
            // Uses the gc cell installed by the latest SVMThumb call. The handler's sender is the
            // lookup result, not this instance.
            int handleCell = Plugin->gc.ToInt32();
            EventArgs e = new EventArgs();
            object sender = Module1.GetEventHandler(handleCell);
            EventHandler handler = ThumbFrameUpdated;
            if (handler != null) handler(sender, e);
        }

        public void Release()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Ignores disposing and releases only the two handle cells.
            ReleaseHandles();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
