// Stand-in for PInvokes, the boundary between opencvewf's managed classes (FrameAverager,
// MotionDetector, MotionDeblur) and the native half, which was OpenCV processing.
// - malloc, op_New, op_Delete: the C runtime heap, through NativeHeap.
// - GetGCHandleTarget: the object behind a holder whose address the code keeps in an int.
// - FreeGCHandle: frees the GCHandle in such a holder before it is deleted.
// - FrameAverager*: decoding and filtering done for real by FrameAveragerNative (ffmpeg decodes,
//   the plainest version of each OpenCV operation is computed here).
// - MotionDetector* and MotionDeblurDeblurThumb: they work on the video or image that
//   MotionDetectorInit or SetDeblurThumb would open; those members belong to callers outside this
//   build, so nothing is open and the call throws InvalidOperationException.
using System;
using System.Runtime.InteropServices;

namespace opencvewf
{
    internal static unsafe class PInvokes
    {
        public static void* malloc(uint size)
        {
            return NativeHeap.Alloc(size);
        }

        public static void* op_New(uint size)
        {
            return NativeHeap.Alloc(size);
        }

        public static void op_Delete(void* block)
        {
            NativeHeap.Free(block);
        }

        /// <summary>Target of the GCHandle kept in the holder whose low 32 bits are root.</summary>
        public static object GetGCHandleTarget(int root)
        {
            IntPtr* holder = (IntPtr*)NativeHeap.Resolve((void*)(uint)root);
            return GCHandle.FromIntPtr(*holder).Target;
        }

        /// <summary>
        /// Frees the GCHandle kept in the holder whose low 32 bits are in root. A value that is no
        /// holder is ignored, as op_Delete ignores it.
        /// </summary>
        public static void FreeGCHandle(void* root)
        {
            IntPtr* holder = (IntPtr*)NativeHeap.Resolve(root);
            if (holder != null)
                GCHandle.FromIntPtr(*holder).Free();
        }

        public static void FrameAveragerInit(string file, PluginFAState* plugin)
        {
            FrameAveragerNative.Init(file, plugin);
        }

        public static void FrameAveragerFree(PluginFAState* plugin)
        {
            FrameAveragerNative.Free(plugin);
        }

        public static void FrameAveragerGetThumb(PluginFAState* plugin)
        {
            FrameAveragerNative.GetThumb(plugin);
        }

        public static void FrameAveragerNextThumb(PluginFAState* plugin)
        {
            FrameAveragerNative.NextThumb(plugin);
        }

        public static void FrameAveragerFilterThumb(PluginFAState* plugin)
        {
            FrameAveragerNative.FilterThumb(plugin);
        }

        public static void FrameAveragerAverageThumb(string file, PluginFAState* plugin)
        {
            FrameAveragerNative.AverageThumb(file, plugin);
        }

        /// <summary>Nothing was opened for a MotionDetector, so there is nothing to release.</summary>
        public static void MotionDetectorFree(PluginMDState* plugin)
        {
        }

        public static void MotionDetectorGetThumb(PluginMDState* plugin)
        {
            throw NothingOpen("MotionDetectorInit");
        }

        public static void MotionDetectorGetThumbDiscrete(PluginMDState* plugin)
        {
            throw NothingOpen("MotionDetectorInit");
        }

        public static void MotionDetectorNextThumb(PluginMDState* plugin)
        {
            throw NothingOpen("MotionDetectorInit");
        }

        public static void MotionDetectorFilterThumb(PluginMDState* plugin)
        {
            throw NothingOpen("MotionDetectorInit");
        }

        public static void MotionDeblurDeblurThumb(PluginMDBLState* plugin)
        {
            throw NothingOpen("SetDeblurThumb");
        }

        private static InvalidOperationException NothingOpen(string opener)
        {
            return new InvalidOperationException("No input is open: " + opener + " has not been called.");
        }
    }
}
