/*
 * Holds the settings for a native de-warp thumbnail routine in a PluginDWPState block allocated
 * through Module1.malloc, and links that block back to managed objects. The constructor stores two
 * handle cells in the block: gc_event holds a GCHandle to this instance and gc holds one to
 * saveeventhandler. Each DeWarpThumb overload swaps the gc cell for a fresh one, writes converted
 * settings into the block, then calls Module1.DeWarpThumb. InvokeThumbFrameUpdate raises
 * ThumbFrameUpdated with a sender looked up from the current gc cell. Dispose frees both handles
 * and their cells.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace opencvewf
{
    public class DeWarp : IDisposable
    {
        public opencveventhandler saveeventhandler;
        /// <summary>
        /// Set once in the constructor. Every method except ReleaseHandles dereferences it without
        /// checking, so the allocation must succeed.
        /// </summary>
        private unsafe PluginDWPState* Plugin;
        private Bitmap BlurFrame;

        public event EventHandler ThumbFrameUpdated;

        public unsafe DeWarp()
        {
            saveeventhandler = new opencveventhandler();
            // The block is not zeroed here, so fields that no DeWarpThumb overload has written yet
            // hold whatever the allocation returned.
            Plugin = (PluginDWPState*)Module1.malloc(152u);
            // A normal GCHandle keeps this instance reachable from the block until Dispose frees
            // it.
            Plugin->gc_event = NewHandleCell(this);
            Plugin->gc = NewHandleCell(saveeventhandler);
        }

        private static unsafe IntPtr NewHandleCell(object target)
        {
            // If the allocation returns null, no GCHandle is made and IntPtr.Zero is returned,
            // which ReleaseHandleCell then skips.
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
                // This is reached only when GCHandle.Alloc threw. The cell is deleted so it is not
                // left allocated, and the exception still propagates.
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
        /// Each cell is released through its own field, which is then zeroed. After one call both
        /// fields are zero, so a repeated Dispose does nothing.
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

        public unsafe void DeWarpThumb(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, double px1, double py1, double px2, double py2, double px3, double py3, double px4, double py4, double ppx, double ppy)
        {
            // Releases the old gc cell and puts a fresh one in its place before the native call.
            ReleaseHandleCell(ref Plugin->gc);
            Plugin->gc = NewHandleCell(saveeventhandler);
            Plugin->Brightness = Brightness;
            // Turns a contrast offset into a multiplier: 0 gives 1.0, 50 gives 1.5 and -100 gives
            // 0.0. Gamma is divided by a hundred, so 150 becomes 1.5. Rotation is stored negated,
            // so 90 becomes -90.
            Plugin->Contrast = (Contrast + 100.0) / 100.0;
            Plugin->Gamma = Gamma / 100.0;
            Plugin->Rotation = -Rotation;
            Plugin->Deinterlace = Deinterlace;
            Plugin->DeinterlaceReverse = DeinterlaceReverse;
            // Only this overload writes the four corner points and ppx/ppy. The blur fields keep
            // whatever the other overload last stored.
            Plugin->px1 = px1;
            Plugin->py1 = py1;
            Plugin->px2 = px2;
            Plugin->py2 = py2;
            Plugin->px3 = px3;
            Plugin->py3 = py3;
            Plugin->px4 = px4;
            Plugin->py4 = py4;
            Plugin->ppx = ppx;
            Plugin->ppy = ppy;
            Module1.DeWarpThumb(Plugin);
        }

        public unsafe void DeWarpThumb(double Brightness, double Contrast, double Gamma, int Rotation, int Deinterlace, int DeinterlaceReverse, double length, double rotation, double blursnr)
        {
            ReleaseHandleCell(ref Plugin->gc);
            Plugin->gc = NewHandleCell(saveeventhandler);
            Plugin->Brightness = Brightness;
            Plugin->Contrast = (Contrast + 100.0) / 100.0;
            Plugin->Gamma = Gamma / 100.0;
            Plugin->Rotation = -Rotation;
            Plugin->Deinterlace = Deinterlace;
            Plugin->DeinterlaceReverse = DeinterlaceReverse;
            // Only this overload writes the blur fields, and the corner and ppx/ppy fields keep
            // their last values. blursnr is truncated toward zero, so 12.7 is stored as 12.
            Plugin->blur_length = length;
            Plugin->blur_rotation = rotation;
            Plugin->blur_snr = (int)blursnr;
            Module1.DeWarpThumb(Plugin);
        }

        public unsafe void InvokeThumbFrameUpdate()
        {
            // Reads the gc cell installed by the most recent DeWarpThumb call, so the sender
            // lookup follows the latest request.
            int handleCell = Plugin->gc.ToInt32();
            EventArgs e = new EventArgs();
            // Handlers receive whatever Module1.GetEventHandler returns for the gc cell as sender,
            // not this instance.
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
            // Runs the same whether disposing is true or false. Only the two handle cells inside
            // the block are released.
            ReleaseHandles();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
