/*
 * Wraps a zero-filled native block of 0xd0 bytes, held in pts, that links this managed object to
 * native save code. It also exposes metadata getters, fixed capability values and two event
 * raisers. The setter constructor allocates the block and stores, at offset 0x58, a small native
 * object holding a GCHandle to this instance. The event raisers read the int at offset 0x54, so
 * they need a block from that constructor and must not run after Dispose, which frees the block
 * and nulls pts.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using libavewfsave;

namespace libavewfsave
{
    /// <summary>
    /// Zusammenfassender Beschreibung für libavsave.
    /// </summary>
    public partial class libavsave : IDisposable
    {
        
        public event EventHandler ProgressUpdate;
        public event EventHandler NewVideoBitmap;
        public libaveventhandler saveeventhandler = null;
        public TVSDataset TVSData = null;

        private unsafe DecodingThread* pts = null;
        private string MetaComment;
        private string MetaTitle;
        private string MetaCopyright;
        private string MetaAuthor;
        /// <summary>
        /// Static, so one constructor call with setter true clears it for every instance.
        /// </summary>
        private static bool @set = true;

        public unsafe libavsave([MarshalAs(UnmanagedType.U1)] bool setter)
        {
            new libavsave().Dispose();
            if (setter)
            {
                @set = false;
            }
            // av_mallocz zeroes the block, so offsets 0x54 and 0x58 read as zero until something
            // is stored there.
            this.pts = (DecodingThread*)((void*)Module1.av_mallocz(0xd0));
            CplNativeObj* obj2 = (CplNativeObj*)Module1.@new(4);
            try
            {
                CplNativeObj* objPtr2;
                if (obj2 != null)
                {
                    // The handle's address is narrowed to an int and written as the only four
                    // bytes of the native object, so native code can reach this instance through
                    // it.
                    IntPtr ptr = (IntPtr)GCHandle.Alloc(this);
                    *((int*)obj2) = (int)ptr.ToPointer();
                    objPtr2 = obj2;
                }
                else
                {
                    objPtr2 = null;
                }
                *((int*)(((byte*)pts) + 0x58)) = (int)objPtr2;
            }
            catch
            {
                // If allocating or storing the handle throws, the 4-byte object is deleted before
                // rethrowing so it is not left unowned.
                Module1.delete(obj2);
                throw;
            }
        }

        /// <summary>
        /// A default constructor that does nothing.
        /// </summary>
        public libavsave()
        {
        }

        /// <summary>
        /// Ends in the same FreeNativeState call that Dispose uses.
        /// </summary>
        private void Destruct()
        {
            this.FreeNativeState();
        }

        private unsafe void FreeNativeState()
        {
            if (this.pts != null)
            {
                // Both offsets hold 32-bit pointers, and zero means nothing was stored, so delete
                // is skipped.
                uint num = (uint)(*(int*)(((byte*)this.pts) + 0x58));
                if (num != 0)
                {
                    Module1.delete((void*)num);
                }
            }
            if (this.pts != null)
            {
                uint num2 = (uint)(*(int*)(((byte*)this.pts) + 0x54));
                if (num2 != 0)
                {
                    Module1.delete((void*)num2);
                }
            }
            // After the block is released, pts is nulled so that the null checks above see no
            // block.
            Module1.av_free((void*)this.pts);
            this.pts = null;
        }
        
        public string GetMetaTitle()
        {
            return MetaTitle;
        }

        public string GetMetaComment()
        {
            return MetaComment;
        }

        public string GetMetaCopyright()
        {
            return MetaCopyright;
        }

        public string GetMetaAuthor()
        {
            return MetaAuthor;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Either flag value releases native state the same way.
            if (A_0)
            {
                FreeNativeState();
            }
            else
            {
                FreeNativeState();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public string GetIntelAccelerationString()
        {
            return "No Intel Optimization.\n\r";
        }

        public int GetIntelAcceleration()
        {
            return 0;
        }

        /// <summary>
        /// Returns the result of Module1.ju unchanged.
        /// </summary>
        public int GetFraunhoferInit()
        {
            return Module1.ju();
        }

        public string CheckAntiSteganoCrypt(string fileName, int FileID, int Position)
        {
            return Module1.CheckAntiSteganoCrypt(fileName);
        }

        public unsafe void InvokeProcessUpdate()
        {
            // SaveEventSender turns the int at offset 0x54 into the sender. A zero is passed on as
            // is if nothing was stored there.
            int num = *(int*)(((byte*)this.pts) + 0x54);
            // Copying the delegate to a local keeps the null check and the call on the same
            // subscriber list.
            EventHandler handler = this.ProgressUpdate;
            if (handler != null)
            {
                object sender = Module1.SaveEventSender(num);
                EventArgs e = new EventArgs();
                handler(sender, e);
            }
        }

        public unsafe void InvokeNewBitmapEvent()
        {
            // Reads the same field as InvokeProcessUpdate; only the event that is raised differs.
            int num = *(int*)(((byte*)this.pts) + 0x54);
            EventHandler handler = this.NewVideoBitmap;
            if (handler != null)
            {
                object sender = Module1.SaveEventSender(num);
                EventArgs e = new EventArgs();
                handler(sender, e);
            }
        }

    }
}
