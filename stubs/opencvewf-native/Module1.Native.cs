// Stand-in for the parts of Module1 (opencvewf's native half) that the decompiled source declares
// nowhere or leaves without a body.
// - malloc, new and delete: the C runtime heap, through NativeHeap (keyed by the low 32 bits).
// - ImageManipulatorFree: ImageManipulator's native teardown.
// - GetEventHandler(int): the GCHandle reader for the eleven callers that hand it the int-sized
//   slot word.
// - The rest are native functions and globals that only Module1's own managed bodies use (the
//   lens-distortion estimator, std::string, std::vector and cv::Ptr internals). No public member
//   reaches them; they are declared here as the native code they were, not written.
#pragma warning disable 0626
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    internal static unsafe partial void* malloc(uint p0)
    {
        return NativeHeap.Alloc(p0);
    }

    internal static unsafe partial void* @new(uint p0)
    {
        return NativeHeap.Alloc(p0);
    }

    internal static unsafe partial void delete(void* p0)
    {
        NativeHeap.Free(p0);
    }

    /// <summary>
    /// Releases what ImageManipulatorInit opened. That member opens a video only for callers that
    /// are not part of this build, so the block has nothing to release.
    /// </summary>
    internal static unsafe partial bool ImageManipulatorFree(opencvewf.PluginIMState* p0)
    {
        return true;
    }

    /// <summary>The slot word holds the low 32 bits of a holder made by new.</summary>
    internal static unsafe opencvewf.opencveventhandler GetEventHandler(int a)
    {
        return GetEventHandler((EventHandlerHolder*)NativeHeap.Resolve((void*)(uint)a));
    }

    // Globals of the lens-distortion estimator.
    internal static double tol_lambda;
    internal static int n_iterations;
    internal static int f_evaluations;

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe double distance_function(double* amin, double** x, double** y, int Nl, int* Np, int Na);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe double calculate_factor_n(double** x, double** y, int Nl, int* Np, double x0, double y0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int ami_lens_distortion_estimation(double** x, double** y, int Nl, int* Np, double x0, double y0, double* a, int Na, int k, double alpha, double max_radius);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int ami_lens_distortion_estimation_2v(double** x, double** y, int Nl, int* Np, double x0, double y0, double* a, int Na, int k1, int k2, double alpha, double max_radius);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int ami_lens_distortion_zoom_normalization(double** x, double** y, int Nl, int* Np, double* solution, int Na);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe std.ar* pu(std.ar* a, std.ar* _Right, uint _Roff, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe std.ar* pu(std.ar* a, sbyte* _Ptr, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void pv(std.ar* a, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void rr(cv.Mat* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void rt(std.at._Sentry_base* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void rv(std.cy* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xb(std.cr* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xc(std.cr* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xd(std.bc* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xe(std.cq* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xi(std.ds* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xj(std.ds* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xn(std.dy* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void xp(std.cu* a, uint _Count);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aae(cv.dp* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aaf(cv.du* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aag(cv.dv* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aah(cv.dw* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aak(cv.dx* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void aas(cv.fk* a);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe cv.Mat* pc(cv.Mat* a, int _rows, int _cols, int _type);
}
