using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;


internal partial class Module1 {
    /// <summary>
    /// Native allocation for the coefficient, gradient and flag arrays of the numeric routines
    /// below; each of those routines passes what it gets from malloc to free before it returns.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* malloc(uint p0);

    /// <summary>
    /// Releases malloc buffers; the numeric routines call it on every exit path, including the
    /// early -1 return in test_compatibility_lens_distortion_model.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void free(void* p0);

    /// <summary>
    /// Called with a container's address just before its start word goes to delete or its end word
    /// is reset, as in pw, pp, rd and the other clear and release helpers.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adg(std._Container_base0* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.locale.id* adh(std.locale.id* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* @new(uint p0);

    /// <summary>
    /// This entry and the __CxxDetectRethrow, _CxxThrowException, __CxxRegisterExceptionObject,
    /// __CxxUnregisterExceptionObject and __CxxExceptionFilter entries are hooks of the Microsoft
    /// C++ exception runtime; no method body in this file calls them directly.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __CxxQueryExceptionSize();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// Returns the difference of two time values in seconds as a double; optimize passes it two
    /// clock readings and ignores the result.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern double _difftime64(long p0, long p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void delete(void* p0);

    /// <summary>
    /// Processor time in clock ticks; optimize reads it before gradient_method and again after it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int clock();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adi(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Copies p2 bytes from p1 to p0, with overlapping ranges allowed, and returns p0.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adj(sbyte* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adk(sbyte* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void adl();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* adm(int p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* adn(int p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ado(int* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adp(cv.Mat* p0, cv.Mat* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adq(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int adr(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ads(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adt(std.be* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adu(std.be* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.bd* adv(std.be* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adw(std.at* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void adx(std.at* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int ady(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* adz(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aea(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aeb(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aec(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aed(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aee(std.bd* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aef(std.bd* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aeg(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aeh(std.bd* p0, int p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aei(std.bd* p0, sbyte* p1, sbyte* p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aei(std.bd* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte* aej(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.be* aek(std.be* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.at* ael(std.at* p0, std.bd* p1, [MarshalAs(UnmanagedType.U1)] bool p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool aem(std.at* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.bd* aen(std.bd* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte aeo(std.be* p0, sbyte p1);

    /// <summary>
    /// Takes the address of the image pointer so that OpenCV can release the image and set the
    /// caller's pointer to null in the same call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void cvReleaseImage(_IplImage** p0);

    /// <summary>
    /// Parses a leading decimal integer from a null-terminated byte string.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int atoi(sbyte* p0);

    /// <summary>
    /// Allocates an image header and pixel data for the given size, depth and channel count.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe _IplImage* cvCreateImage(CvSize p0, int p1, int p2);

    /// <summary>
    /// Makes a full copy of an image, header and pixel data; the copy has to be released on its
    /// own.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe _IplImage* cvCloneImage(_IplImage* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool aep(type_info* p0, type_info* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv._OutputArray* aeq(cv._OutputArray* p0, cv.Mat* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.Mat* pc(cv.Mat* p0, _IplImage* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aer(cv.Mat* p0, cv._OutputArray* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aes(cv.Mat* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe _IplImage* aet(cv.Mat* p0, _IplImage* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aeu(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool aev(std.ios_base* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int aew(std.ios_base* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe long aex(std.ios_base* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe long aex(std.ios_base* p0, long p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.au* aez(std.au* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe int afa(std.bd* p0, sbyte p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.au* afb(std.be* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void afc(std.au* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe long afd(std.bd* p0, sbyte* p1, long p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe sbyte afe(std.be* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool aff();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void afg(cv._InputArray* p0, cv._InputArray* p1, cv._OutputArray* p2, cv._InputArray* p3, int p4);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.Mat* pc(cv.Mat* p0, cv.Mat* p1, cv.cm* p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void afh(cv.Mat* p0, int p1, int* p2, int p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv._OutputArray* afi();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv._InputArray* afj(cv._InputArray* p0, cv.Mat* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void afk(std._Container_base0* p0, std._Container_base0* p1);

    /// <summary>
    /// These entries carry no DllImport attribute. Each one from afn to agt takes a pointer to one
    /// of the opencvewf plugin state structs, the same structs whose progress words uu to vl
    /// forward, and returns a one-byte bool.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe int afl(std.ar* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    internal static extern unsafe void afm(cv.dr* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afn(std.ar* p0, opencvewf.PluginVSState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afo(std.ar* p0, opencvewf.PluginVSState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afp(std.ar* p0, std.ar* p1, opencvewf.PluginVSState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afq(std.ar* p0, opencvewf.PluginSRState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afr(std.ar* p0, opencvewf.PluginSRState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afs(std.ar* p0, cv.Mat* p1, opencvewf.PluginSRState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool aft(std.ar* p0, opencvewf.PluginIMState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ImageManipulatorGetThumb(opencvewf.PluginIMState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ImageManipulatorNextThumb(opencvewf.PluginIMState* p0);

    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe partial bool ImageManipulatorFree(opencvewf.PluginIMState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ImageManipulatorFilterThumb(opencvewf.PluginIMState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afy(std.ar* p0, std.ar* p1, opencvewf.PluginIMState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool afz(std.ar* p0, std.ar* p1, opencvewf.PluginIMState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool aga(std.ar* p0, opencvewf.PluginMDState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agb(opencvewf.PluginMDState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agc(opencvewf.PluginMDState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agd(opencvewf.PluginMDState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool age(opencvewf.PluginMDState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agf(opencvewf.PluginMDState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agg(std.ar* p0, opencvewf.PluginMDState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agh(std.ar* p0, std.ar* p1, opencvewf.PluginMDState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agi(opencvewf.PluginMDBLState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agj(std.ar* p0, opencvewf.PluginFAState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agk(opencvewf.PluginFAState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agl(opencvewf.PluginFAState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agm(opencvewf.PluginFAState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agn(opencvewf.PluginFAState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool ago(std.ar* p0, opencvewf.PluginFAState* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agp(std.ar* p0, std.ar* p1, opencvewf.PluginFAState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agq(std.ar* p0, std.ar* p1, opencvewf.PluginFAState* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool DeWarpThumb(opencvewf.PluginDWPState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool SVMThumb(opencvewf.PluginSVMState* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged|MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool agt(std.ar* p0, opencvewf.PluginSVMState* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe std.au* aey(std.au* p0, int p1);

    /// <summary>
    /// Runtime support for C++ dynamic_cast; for a pointer cast it returns null when the object is
    /// not of the target type.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void agu(cv.superres.FrameSource* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void agv(cv.Exception* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.VideoCapture* agw(cv.VideoCapture* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void agx(cv.VideoCapture* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void* agy(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.Exception* agz(cv.Exception* p0, int p1, std.ar* p2, std.ar* p3, std.ar* p4, int p5);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void aha(cv.Exception* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahb(cv.Mat* p0, cv._OutputArray* p1, int p2, double p3, double p4);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.Mat* ahc(cv.Mat* p0, cv.Mat* p1, int p2, int p3, int* p4);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahd(cv.dq* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahe(cv.MatConstIterator* p0, int* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahe(cv.MatConstIterator* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe cv.BackgroundSubtractorMOG2* ahf(cv.BackgroundSubtractorMOG2* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahg(cv.BackgroundSubtractorMOG2* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", EntryPoint="", SetLastError=true, CallingConvention=System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern unsafe void ahh(cv.AlgorithmInfo* p0, cv.Algorithm* p1, sbyte* p2, int p3, void* p4, [MarshalAs(UnmanagedType.U1)] bool p5);

    /// <summary>
    /// Evaluates pol at x by Horner's rule and writes the first derivative to fp[0], with f
    /// building the derivative alongside result. For pol = {1, 2, 3}, degree 2 and x = 2: f = 3 and
    /// result = 3; i = 1 gives result = 8 and f = 14; the final step gives 17. So p(2) = 17 and
    /// p'(2) = 14.
    /// </summary>
    internal static unsafe double ami_horner(double* pol, int degree, double x, double* fp) {
        double result;
        int i;
        double f;
        f = pol[degree];
        result = f;
        for (i = degree - 1; i > 0; i = i - 1) {
            result = pol[i] + result * x;
            // The derivative update must use the partial sum after it has taken pol[i], so this
            // line has to follow the result update.
            f = f * x + result;
        }
        // The loop stops before index 0, so the constant term is added here and never enters the
        // derivative.
        result = result * x + pol[0];
        fp[0] = f;
        return result;
    }
    
    /// <summary>
    /// Does nothing. vt and we call it from their finally blocks when an element copy did not
    /// finish, passing the same end pointer twice.
    /// </summary>
    internal static unsafe void delete(void* A_0, void* A_1) {
    }
    
    /// <summary>
    /// Two error conditions match when both the value word at offset 0 and the category word at
    /// offset 4 are equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ok(std.error_condition* a, std.error_condition* _Right) {
        return *(int*)((nint)a + 4) == *(int*)((nint)_Right + 4) && *(int*)a == *(int*)_Right;
    }
    
    /// <summary>
    /// Fills b with _Errval in word 0 and the category's address in word 4, the layout that ok and
    /// om compare; the int cast keeps only 32 bits of the address.
    /// </summary>
    internal static unsafe std.error_condition* ol(std.error_category* a, std.error_condition* b, int _Errval) {
        *(int*)b = _Errval;
        *(int*)((nint)b + 4) = (int)a;
        return b;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool om(std.error_category* a, std.error_code* _Code, int _Errval) {
        // True when _Code's category word equals the address of a and its value word equals
        // _Errval.
        return (nint)a == *(int*)((nint)_Code + 4) && *(int*)_Code == _Errval;
    }
    
    /// <summary>
    /// Returns -1 as soon as the derivative of r * P(r), P having coefficients a[0..Na], is
    /// negative at an integer radius from 1 up to but not including max_radius, and 0 otherwise. r
    /// * P(r) is the distorted radius of the model used by ami_LensDistortionEnergyError, so a
    /// negative slope means that radius shrinks as r grows. For a = {1, 0, -0.01} the derivative
    /// coefficients are {1, 0, -0.03}: 0.97 at r = 1 and 1 - 1.08 = -0.08 at r = 6, so any
    /// max_radius above 6 yields -1.
    /// </summary>
    internal static unsafe int test_compatibility_lens_distortion_model(double* a, int Na, double max_radius) {
        double* coefficients;
        int i;
        double first_f;
        double Pol;
        int i_2;
        // Na + 1 doubles, one per coefficient of the derivative.
        coefficients = (double*)malloc((uint)(Na * 8) + 8u);
        coefficients[0] = a[0];
        for (i_2 = 1; i_2 <= Na; i_2 = i_2 + 1)
        {
            // a[i] * r^(i+1) differentiates to (i + 1) * a[i] * r^i; a[0] keeps factor 1 through
            // the assignment above.
            coefficients[i_2] = a[i_2] * (i_2 + 1);
        }
        first_f = 1;
        // With max_radius at or below 1 no radius is tested and 0 is returned.
        if (1.000000 < max_radius)
        {
            do
            {
                // Horner evaluation of the derivative at the current integer radius first_f.
                Pol = coefficients[Na];
                for (i = Na - 1; i > -1; i = i - 1)
                {
                    Pol = coefficients[i] + Pol * first_f;
                }
                if (Pol < 0)
                {
                    free((void*)coefficients);
                    return -1;
                }
                first_f = first_f + 1;
            }
            while (first_f < max_radius);
        }
        free((void*)coefficients);
        return 0;
    }
    
    /// <summary>
    /// Evaluates a two-variable polynomial in which p1[j][i] multiplies x^j * y^i, for j and i from
    /// 0 to N1. Each row j is first evaluated in y by Horner's rule into coefficient[j], and those
    /// values are then evaluated in x. For N1 = 1, p1 = {{1, 2}, {3, 4}}, x = 2 and y = 3, the rows
    /// give 7 and 15 and the result is 7 + 15 * 2 = 37, matching 1 + 2y + 3x + 4xy.
    /// </summary>
    internal static unsafe double ami_2v_polynom_evaluation(double** p1, int N1, double x, double y) {
        double* polynomial;
        double* coefficient;
        double Pol;
        int i;
        int i_2;
        uint tmp_2;
        // Both scratch arrays hold N1 + 1 doubles.
        tmp_2 = (uint)(N1 * 8 + 8);
        polynomial = (double*)malloc(tmp_2);
        coefficient = (double*)malloc(tmp_2);
        for (i_2 = 0; i_2 <= N1; i_2 = i_2 + 1)
        {
            for (i = 0; i <= N1; i = i + 1)
            {
                // Copies row i_2 into polynomial before its Horner pass over y.
                polynomial[i] = p1[i_2][i];
            }
            Pol = polynomial[N1];
            for (i = N1 - 1; i > -1; i = i - 1)
            {
                Pol = polynomial[i] + Pol * y;
            }
            coefficient[i_2] = Pol;
        }
        Pol = coefficient[N1];
        for (i_2 = N1 - 1; i_2 > -1; i_2 = i_2 - 1)
        {
            Pol = coefficient[i_2] + Pol * x;
        }
        if (polynomial != null)
        {
            free((void*)polynomial);
        }
        if (coefficient != null)
        {
            free((void*)coefficient);
        }
        return Pol;
    }
    
    /// <summary>
    /// Solves a[3] x^3 + a[2] x^2 + a[1] x + a[0] = 0 by Cardano's method after dividing through by
    /// a[3]. Returns 1 with one real root in x[0] when the discriminant d is positive, 3 with three
    /// real roots in x[0..2] otherwise, and -100000, leaving x untouched, when N is not 3 or a[3]
    /// is zero.
    /// </summary>
    internal static unsafe int ami_RootCubicPolynomial(double* a, int N, double* x) {
        if (N == 3)
        {
            double a3;
            a3 = a[3];
            if (a3 != 0.000000)
            {
                double a2;
                double a1;
                double a0;
                double q;
                double r;
                double d;
                double sqrt_d;
                double u3;
                double v3;
                double pi;
                double alpha;
                double twosqrt_q;
                double theta_3;
                double a2_3;
                double x0;
                double x1;
                double negative_q3;
                double tmp;
                a2 = a[2] / a3;
                a1 = a[1] / a3;
                a0 = a[0] / a3;
                // q and r are the reduced-cubic quantities; negative_q3 holds q cubed, so d = r^2
                // + q^3 decides between one real root and three.
                q = (a1 * 3.000000 - a2 * a2) / 9.000000;
                r = (a1 * 9.000000 * a2 - a0 * 27.000000 - a2 * 2.000000 * a2 * a2) / 54.000000;
                negative_q3 = q * q * q;
                d = r * r + negative_q3;
                if (d > 0.000000)
                {
                    sqrt_d = System.Math.Sqrt(d);
                    u3 = sqrt_d + r;
                    v3 = r - sqrt_d;
                    // Math.Pow returns NaN for a negative base with exponent 1/3, so the cube root
                    // of a negative value is taken on its magnitude and the sign put back.
                    if (u3 > 0.000000)
                    {
                        u3 = System.Math.Pow(u3, 0.3333333333333333);
                    }
                    else
                    {
                        u3 = -System.Math.Pow(-u3, 0.3333333333333333);
                    }
                    if (v3 > 0.000000)
                    {
                        v3 = System.Math.Pow(v3, 0.3333333333333333);
                    }
                    else
                    {
                        v3 = -System.Math.Pow(-v3, 0.3333333333333333);
                    }
                    // The single real root is the sum of the two cube roots shifted by -a2/3,
                    // undoing the substitution that removed the squared term.
                    x[0] = v3 + u3 - a2 / 3.000000;
                    return 1;
                }
                // From here d <= 0, which forces q^3 <= -r^2 and so q <= 0; the three real roots,
                // possibly repeated, come from the trigonometric form.
                pi = System.Math.Acos(-1.000000);
                // q = 0 here also forces r = 0, a triple root; the guard keeps the acos argument
                // from becoming 0 / 0.
                if (q != 0.000000)
                {
                    alpha = System.Math.Acos(r / System.Math.Sqrt(-negative_q3));
                }
                else
                {
                    alpha = 0.000000;
                }
                twosqrt_q = System.Math.Sqrt(-q) * 2.000000;
                theta_3 = alpha / 3.000000;
                a2_3 = a2 / 3.000000;
                // For x^3 - 6x^2 + 11x - 6, a = {-6, 11, -6, 1}: q = -1/3, r = 0, alpha = pi/2,
                // theta_3 = pi/6, twosqrt_q is about 1.1547 and a2_3 = -2, which gives x0 = 3, x1
                // = 1 and x[2] = 2.
                x0 = System.Math.Cos(theta_3) * twosqrt_q - a2_3;
                x[0] = x0;
                x1 = System.Math.Cos(pi * 2.000000 / 3.000000 + theta_3) * twosqrt_q - a2_3;
                x[1] = x1;
                x[2] = System.Math.Cos(pi * 4.000000 / 3.000000 + theta_3) * twosqrt_q - a2_3;
                // Three compare-and-swap steps sort the roots by increasing absolute value; the
                // example above ends as {1, 2, 3}.
                if (System.Math.Abs(x0) > System.Math.Abs(x1))
                {
                    tmp = x1;
                    x[1] = x[0];
                    x[0] = tmp;
                }
                if (System.Math.Abs(x[0]) > System.Math.Abs(x[2]))
                {
                    tmp = x[2];
                    x[2] = x[0];
                    x[0] = tmp;
                }
                if (System.Math.Abs(x[1]) > System.Math.Abs(x[2]))
                {
                    tmp = x[2];
                    x[2] = x[1];
                    x[1] = tmp;
                }
                return 3;
            }
        }
        // -100000 marks unsupported input and cannot be confused with the root counts 1 and 3.
        return -100000;
    }
    
    /// <summary>
    /// Horner's rule over a[0..Na]: for a = {1, 2, 3} and x = 2 the result goes 3, then 2 + 3 * 2 =
    /// 8, then 1 + 8 * 2 = 17. With Na = 0 it returns a[0].
    /// </summary>
    internal static unsafe double ami_polynomial_evaluation(double* a, int Na, double x) {
        double result;
        int i;
        result = a[Na];
        for (i = Na - 1; i > -1; i = i - 1)
        {
            result = a[i] + result * x;
        }
        return result;
    }
    
    /// <summary>
    /// Measures how far one set of points is from a straight line once the radial model is applied:
    /// each point moves along its ray from (x0, y0) by the factor P(r), r being its distance from
    /// that center and P having coefficients a[0..Na]. The result is the determinant of the 2x2
    /// covariance of the moved points, var_x * var_y - cov^2, which is zero exactly when they are
    /// collinear. For (0,0), (1,1), (2,2) with P = 1, both variances and the covariance are 2/3, so
    /// the result is 0.
    /// </summary>
    internal static unsafe double ami_LensDistortionEnergyError(double* x, double* y, int Np, double x0, double y0, double* a, int Na) {
        double* Xd;
        double* Yd;
        double Xd_mean;
        double Yd_mean;
        double Xd_var;
        double Yd_var;
        double XdYd_cov;
        double rad_x;
        double rad_y;
        double r;
        double Pol;
        double f;
        int i;
        int k;
        double tmp;
        // Np doubles each; with Np = 0 the means below divide 0 by 0 and the result is NaN.
        Xd = (double*)malloc((uint)(Np * 8));
        Yd = (double*)malloc((uint)(Np * 8));
        for (i = 0; i < Np; i = i + 1)
        {
            rad_x = x[i] - x0;
            rad_y = y[i] - y0;
            r = System.Math.Sqrt(rad_y * rad_y + rad_x * rad_x);
            Pol = a[Na];
            for (k = Na - 1; k > -1; k = k - 1)
            {
                Pol = a[k] + Pol * r;
            }
            Xd[i] = rad_x * Pol + x0;
            // y[i] - y0 is the same value as rad_y.
            Yd[i] = (y[i] - y0) * Pol + y0;
        }
        Xd_mean = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            Xd_mean = Xd[i] + Xd_mean;
        }
        // All moments divide by Np, the population form, not Np - 1.
        tmp = Np;
        Xd_mean = Xd_mean / tmp;
        Xd_var = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            f = Xd[i] - Xd_mean;
            Xd_var = f * f + Xd_var;
        }
        Xd_var = Xd_var / tmp;
        Yd_mean = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            Yd_mean = Yd[i] + Yd_mean;
        }
        Yd_mean = Yd_mean / tmp;
        Yd_var = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            f = Yd[i] - Yd_mean;
            Yd_var = f * f + Yd_var;
        }
        Yd_var = Yd_var / tmp;
        XdYd_cov = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            XdYd_cov = (Yd[i] - Yd_mean) * (Xd[i] - Xd_mean) + XdYd_cov;
        }
        XdYd_cov = XdYd_cov / tmp;
        if (Xd != null)
        {
            free((void*)Xd);
        }
        if (Yd != null)
        {
            free((void*)Yd);
        }
        // The scratch arrays are already released; the result uses only the moments kept in
        // locals.
        return Yd_var * Xd_var - XdYd_cov * XdYd_cov;
    }
    
    /// <summary>
    /// Moves the points and takes the same moments as ami_LensDistortionEnergyError, then divides
    /// the determinant by the larger of the two variances. The determinant is the product of the
    /// covariance's two eigenvalues, and the larger variance lies between half the larger
    /// eigenvalue and that eigenvalue, so the result follows the scatter across the line instead of
    /// growing with the line's length.
    /// </summary>
    internal static unsafe double ami_LensDistortionEnergyError_Vmin(double* x, double* y, int Np, double x0, double y0, double* a, int Na) {
        double* Xd;
        double* Yd;
        double Xd_mean;
        double Yd_mean;
        double Xd_var;
        double Yd_var;
        double XdYd_cov;
        double tp_m;
        double rad_x;
        double rad_y;
        double r;
        double Pol;
        double f;
        int i;
        int k;
        double tmp;
        Xd = (double*)malloc((uint)(Np * 8));
        Yd = (double*)malloc((uint)(Np * 8));
        for (i = 0; i < Np; i = i + 1)
        {
            rad_x = x[i] - x0;
            rad_y = y[i] - y0;
            r = System.Math.Sqrt(rad_y * rad_y + rad_x * rad_x);
            Pol = a[Na];
            for (k = Na - 1; k > -1; k = k - 1)
            {
                Pol = a[k] + Pol * r;
            }
            Xd[i] = rad_x * Pol + x0;
            Yd[i] = (y[i] - y0) * Pol + y0;
        }
        Xd_mean = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            Xd_mean = Xd[i] + Xd_mean;
        }
        tmp = Np;
        Xd_mean = Xd_mean / tmp;
        Xd_var = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            f = Xd[i] - Xd_mean;
            Xd_var = f * f + Xd_var;
        }
        Xd_var = Xd_var / tmp;
        Yd_mean = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            Yd_mean = Yd[i] + Yd_mean;
        }
        Yd_mean = Yd_mean / tmp;
        Yd_var = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            f = Yd[i] - Yd_mean;
            Yd_var = f * f + Yd_var;
        }
        Yd_var = Yd_var / tmp;
        XdYd_cov = 0.000000;
        for (i = 0; i < Np; i = i + 1)
        {
            XdYd_cov = (Yd[i] - Yd_mean) * (Xd[i] - Xd_mean) + XdYd_cov;
        }
        XdYd_cov = XdYd_cov / tmp;
        // Ties take Yd_var; when both variances are zero all moved points coincide and the final
        // division gives NaN.
        if (Xd_var > Yd_var)
        {
            tp_m = Xd_var;
        }
        else
        {
            tp_m = Yd_var;
        }
        if (Xd != null)
        {
            free((void*)Xd);
        }
        if (Yd != null)
        {
            free((void*)Yd);
        }
        return (Yd_var * Xd_var - XdYd_cov * XdYd_cov) / tp_m;
    }
    
    /// <summary>
    /// Fallback step finder for minimize_cuadratic_polynom. It tries the midpoint of [lambda1,
    /// lambda2] and then that of [lambda2, lambda3], returning the first whose cost from
    /// distance_function is below f_1, the cost at lambda1. Each trial writes amin - lambda *
    /// grad_f into amin_copy only for slots flagged 1 in change_k; the other slots keep what
    /// amin_copy already held. With lambda1 = 0, lambda2 = 1 and lambda3 = 4 it tries 0.5 and then
    /// 2.5.
    /// </summary>
    internal static unsafe double find_lambda(double lambda1, double lambda2, double lambda3, double f_1, double f_2, double f_3, double* amin_copy, double* amin, double** x, double** y, int Nl, int* Np, int Na, double* grad_f, int* change_k) {
        double tmp_3;
        double lambda;
        double f;
        lambda = (lambda1 + lambda2) * 0.500000;
        if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * lambda;
        if (change_k[1] == 1) amin_copy[1] = amin[1] - grad_f[1] * lambda;
        if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * lambda;
        if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * lambda;
        if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * lambda;
        if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * lambda;
        if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * lambda;
        if (distance_function(amin_copy, x, y, Nl, Np, Na) < f_1)
        {
            return lambda;
        }
        lambda = (lambda2 + lambda3) * 0.500000;
        if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * lambda;
        if (change_k[1] == 1) amin_copy[1] = amin[1] - grad_f[1] * lambda;
        if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * lambda;
        if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * lambda;
        if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * lambda;
        if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * lambda;
        if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * lambda;
        if (distance_function(amin_copy, x, y, Nl, Np, Na) < f_1)
        {
            return lambda;
        }
        // When neither midpoint lowers the cost, the method ends by returning lambda1 + 1e-8, a
        // step just past the left end of the bracket.
        tmp_3 = f_1;
        lambda = lambda1 + 0.00000001;
        do
        {
            f = tmp_3;
            if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * lambda;
            if (change_k[1] == 1) amin_copy[1] = amin[1] - grad_f[1] * lambda;
            if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * lambda;
            if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * lambda;
            if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * lambda;
            if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * lambda;
            if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * lambda;
            tmp_3 = distance_function(amin_copy, x, y, Nl, Np, Na);
        }
        while (tmp_3 < f);
        return lambda;
    }
    
    /// <summary>
    /// Fits a parabola through (lambda1, f_1), (lambda2, f_2) and (lambda3, f_3) and returns its
    /// vertex when that lies strictly between lambda1 and lambda3; otherwise it defers to
    /// find_lambda.
    /// </summary>
    internal static unsafe double minimize_cuadratic_polynom(double lambda1, double lambda2, double lambda3, double f_1, double f_2, double f_3, double* amin_copy, double* amin, double** x, double** y, int Nl, int* Np, int Na, double* grad_f, int* change_k) {
        double tmp_3;
        double lambda1_sq;
        double lambda2_sq;
        double lambda3_sq;
        lambda3_sq = System.Math.Pow(lambda3, 2.000000);
        lambda1_sq = System.Math.Pow(lambda1, 2.000000);
        lambda2_sq = System.Math.Pow(lambda2, 2.000000);
        // Vertex of the interpolating parabola. For f = (lambda - 2)^2 sampled at 0, 1 and 4
        // (values 4, 1, 4), the numerator is -48 * 0.5 = -24 and the denominator -12, giving 2.
        // Three collinear samples give a zero denominator, and the infinity or NaN that results
        // fails the range test below.
        tmp_3 = ((lambda2_sq - lambda3_sq) * f_1 + (lambda3_sq - lambda1_sq) * f_2 + (lambda1_sq - lambda2_sq) * f_3) * 0.500000 / ((lambda3 - lambda1) * f_2 + (lambda2 - lambda3) * f_1 + (lambda1 - lambda2) * f_3);
        if (lambda1 < tmp_3 && tmp_3 < lambda3)
        {
            return tmp_3;
        }
        return find_lambda(lambda1, lambda2, lambda3, f_1, f_2, f_3, amin_copy, amin, x, y, Nl, Np, Na, grad_f, change_k);
    }
    
    /// <summary>
    /// Refines a step length by successive parabolic interpolation on the bracket lambda1 &lt;
    /// lambda2 &lt; lambda3; as minimize_lambda sets it up, f_2 is not above f_1 and is below f_3.
    /// Each round evaluates the cost at the new point mu, keeps the three points that still bracket
    /// the lowest cost, and stops after 10 rounds or once the bracket is no wider than tol_lambda.
    /// Returns the middle point lambda2.
    /// </summary>
    internal static unsafe double cuadratic_fitting(double* amin_copy, double* amin, double** x, double** y, int Nl, int* Np, int Na, double lambda1, double lambda2, double lambda3, double f_1, double f_2, double f_3, double* grad_f, int* change_k) {
        double norma;
        int k;
        double mu;
        double t;
        k = 0;
        // With the shared tol_lambda at 1e100 or more no round runs, and lambda2 comes back
        // unchanged.
        if (1e+100 > tol_lambda)
        {
            do
            {
                mu = minimize_cuadratic_polynom(lambda1, lambda2, lambda3, f_1, f_2, f_3, amin_copy, amin, x, y, Nl, Np, Na, grad_f, change_k);
                if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * mu;
                if (change_k[1] == 1) amin_copy[1] = amin[1] - grad_f[1] * mu;
                if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * mu;
                if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * mu;
                if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * mu;
                if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * mu;
                if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * mu;
                norma = distance_function(amin_copy, x, y, Nl, Np, Na);
                // mu right of the middle: a higher cost there makes mu the new right end;
                // otherwise the old middle becomes the left end and mu the middle.
                if (mu > lambda2)
                {
                    if (norma > f_2)
                    {
                        lambda3 = mu;
                        f_3 = norma;
                    }
                    else
                    {
                        lambda1 = lambda2;
                        f_1 = f_2;
                        lambda2 = mu;
                        f_2 = norma;
                    }
                }
                else
                {
                    // mu at or left of the middle: the same rule mirrored, where a tie with f_2
                    // moves the left end to mu.
                    if (norma >= f_2)
                    {
                        lambda1 = mu;
                        f_1 = norma;
                    }
                    else
                    {
                        lambda3 = lambda2;
                        f_3 = f_2;
                        lambda2 = mu;
                        f_2 = norma;
                    }
                }
                // Width of the bracket after the update; the loop ends once it is at most
                // tol_lambda.
                t = System.Math.Abs(lambda3 - lambda1);
                // This holds whenever mu has just become the middle point, since f_2 was set to
                // norma, and when mu tied the old middle; lambda2 then moves right by tol_lambda
                // while f_2 keeps its value.
                if (norma == f_2)
                {
                    lambda2 = tol_lambda + lambda2;
                }
                // Round counter; the loop ends at exactly 10 rounds.
                k = k + 1;
            }
            while (k != 10 && t > tol_lambda);
        }
        return lambda2;
    }
    
    /// <summary>
    /// Chooses the step length along -grad_f. It starts at |grad_f[2]|: if that step is worse than
    /// the current cost f it halves the step until one beats f, otherwise it doubles a second step
    /// until the cost rises above the first step's. A bracket found this way, steps (0, lambda,
    /// lambda2) with costs (f, norma, norma2), goes to cuadratic_fitting; a stall, a relative
    /// change of at most 1e-11, returns the current step as it is.
    /// </summary>
    internal static unsafe double minimize_lambda(double* amin, double** x, double** y, int Nl, int* Np, int Na, double* grad_f, double f, int* change_k) {
        double* amin_copy;
        double lambda;
        double lambda2;
        double norma;
        double norma2;
        double old_norma;
        double result;
        bool fit;
        norma2 = 0.000000;
        // Seven doubles, one per parameter slot.
        amin_copy = (double*)malloc(56u);
        // Starting step is the size of the gradient in slot 2; a zero there gives a zero first
        // step.
        lambda = System.Math.Abs(grad_f[2]);
        // These first trial values are written for all seven slots; gradient_method zeroes grad_f
        // and fills only flagged slots, so unflagged slots copy amin exactly and the later
        // flag-gated writes can skip them.
        amin_copy[0] = amin[0] - grad_f[0] * lambda;
        amin_copy[1] = amin[1] - lambda * grad_f[1];
        amin_copy[2] = amin[2] - grad_f[2] * lambda;
        amin_copy[3] = amin[3] - grad_f[3] * lambda;
        amin_copy[4] = amin[4] - grad_f[4] * lambda;
        amin_copy[5] = amin[5] - grad_f[5] * lambda;
        amin_copy[6] = amin[6] - grad_f[6] * lambda;
        norma = distance_function(amin_copy, x, y, Nl, Np, Na);
        // The full step made things worse, so lambda2 keeps it as the right end of the bracket
        // while lambda is halved.
        if (norma > f)
        {
            lambda2 = lambda;
            norma2 = norma;
            lambda = lambda * 0.500000;
            fit = false;
            do
            {
                old_norma = norma;
                if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * lambda;
                if (change_k[1] == 1) amin_copy[1] = amin[1] - lambda * grad_f[1];
                if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * lambda;
                if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * lambda;
                if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * lambda;
                if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * lambda;
                if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * lambda;
                norma = distance_function(amin_copy, x, y, Nl, Np, Na);
                if (norma < f)
                {
                    fit = true;
                    break;
                }
                // Relative change between successive halvings; at 1e-11 or less the halving stops.
                if (System.Math.Abs((norma - old_norma) / old_norma) <= 0.000000000010)
                {
                    break;
                }
                lambda = lambda * 0.500000;
            }
            while (true);
            // No step that beats f was found; the last halved step is returned without curve
            // fitting.
            if (!fit)
            {
                free((void*)amin_copy);
                return lambda;
            }
        }
        else
        {
            // The full step already helped, so lambda2 doubles from 2 * lambda until its cost
            // exceeds norma.
            lambda2 = lambda * 2.000000;
            do
            {
                // norma2 starts at 0, so on the first pass the ratio below divides by zero, yields
                // infinity or NaN, and cannot meet the 1e-11 test.
                old_norma = norma2;
                if (change_k[0] == 1) amin_copy[0] = amin[0] - grad_f[0] * lambda2;
                if (change_k[1] == 1) amin_copy[1] = amin[1] - lambda2 * grad_f[1];
                if (change_k[2] == 1) amin_copy[2] = amin[2] - grad_f[2] * lambda2;
                if (change_k[3] == 1) amin_copy[3] = amin[3] - grad_f[3] * lambda2;
                if (change_k[4] == 1) amin_copy[4] = amin[4] - grad_f[4] * lambda2;
                if (change_k[5] == 1) amin_copy[5] = amin[5] - grad_f[5] * lambda2;
                if (change_k[6] == 1) amin_copy[6] = amin[6] - grad_f[6] * lambda2;
                norma2 = distance_function(amin_copy, x, y, Nl, Np, Na);
                if (norma2 > norma)
                {
                    break;
                }
                // The cost has flattened while still not above norma, so this doubled step is
                // returned as it is.
                if (System.Math.Abs((norma2 - old_norma) / old_norma) <= 0.000000000010)
                {
                    free((void*)amin_copy);
                    return lambda2;
                }
                lambda2 = lambda2 * 2.000000;
            }
            while (true);
        }
        // Bracket for the fit: step 0 with the current cost f, the best trial step with norma, and
        // the larger step that was worse with norma2.
        result = cuadratic_fitting(amin_copy, amin, x, y, Nl, Np, Na, 0.000000, lambda, lambda2, f, norma, norma2, grad_f, change_k);
        free((void*)amin_copy);
        return result;
    }
    
    /// <summary>
    /// Steepest descent on the slots flagged in change_k, changing solution in place. Each
    /// iteration estimates the gradient by forward differences with step 1e-10, picks a step length
    /// with minimize_lambda, moves each flagged slot by -lambda_o * grad_f, and evaluates the cost
    /// again. It stops when the shared counter n_iterations reaches 100 (optimize sets it to 0
    /// first) or when the cost changes by at most one part per million. Always returns 0.
    /// </summary>
    internal static unsafe double gradient_method(double* solution, double** x, double** y, int Nl, int* Np, int Na, int* change_k, int zoom) {
        double* grad_f;
        double lambda_o;
        double f;
        double norma;
        double mu;
        int i;
        // Seven slots are zeroed here, and unflagged entries stay 0 for the whole run.
        grad_f = (double*)malloc(56u);
        grad_f[0] = 0.000000;
        grad_f[1] = 0.000000;
        grad_f[2] = 0.000000;
        grad_f[3] = 0.000000;
        grad_f[4] = 0.000000;
        grad_f[5] = 0.000000;
        grad_f[6] = 0.000000;
        norma = distance_function(solution, x, y, Nl, Np, Na);
        // A starting cost within one part per million of 1e100 skips the descent; only the zoom
        // step below still runs.
        if (System.Math.Abs((norma - 1e+100) / 1e+100) > 0.000001)
        {
            do
            {
                f = norma;
                for (i = 0; i < 7; i = i + 1)
                {
                    if (change_k[i] == 1)
                    {
                        // Forward difference: raise one slot by 1e-10, evaluate, then restore it.
                        // If the cost rises by 3e-10, grad_f[i] becomes 3.
                        mu = solution[i];
                        solution[i] = mu + 0.000000000100;
                        grad_f[i] = (distance_function(solution, x, y, Nl, Np, Na) - norma) / 0.000000000100;
                        solution[i] = mu;
                    }
                }
                lambda_o = minimize_lambda(solution, x, y, Nl, Np, Na, grad_f, norma, change_k);
                if (change_k[0] == 1) solution[0] = solution[0] - grad_f[0] * lambda_o;
                if (change_k[1] == 1) solution[1] = solution[1] - grad_f[1] * lambda_o;
                if (change_k[2] == 1) solution[2] = solution[2] - lambda_o * grad_f[2];
                if (change_k[3] == 1) solution[3] = solution[3] - grad_f[3] * lambda_o;
                if (change_k[4] == 1) solution[4] = solution[4] - lambda_o * grad_f[4];
                if (change_k[5] == 1) solution[5] = solution[5] - grad_f[5] * lambda_o;
                if (change_k[6] == 1) solution[6] = solution[6] - lambda_o * grad_f[6];
                // The counter is a static field, so its value survives the call.
                n_iterations = n_iterations + 1;
                norma = distance_function(solution, x, y, Nl, Np, Na);
            }
            while (n_iterations != 100 && System.Math.Abs((norma - f) / f) > 0.000001);
        }
        // With zoom equal to 1 the fitted solution and the point sets go to
        // ami_lens_distortion_zoom_normalization after the descent.
        if (zoom == 1)
        {
            ami_lens_distortion_zoom_normalization(x, y, Nl, Np, solution, Na);
        }
        free((void*)grad_f);
        return 0.000000;
    }
    
    /// <summary>
    /// Runs the gradient descent on a model with Na + 1 coefficients and converts the result for
    /// the caller. Slots 5 and 6 are saved as the center and zeroed, so the descent treats them as
    /// offsets; only slots 2 and 4 change unless optimize_center is 1, which frees slots 5 and 6 as
    /// well. Afterwards coefficient j is multiplied by factor^-j, where factor is factor_n or, when
    /// the center was optimized, a value calculate_factor_n computes around the new center. Always
    /// returns 1.
    /// </summary>
    internal static unsafe int optimize(double* solution, double** x, double** y, double** xx, double** yy, int Nl, int* Np, int Na, double factor_n, int zoom, int optimize_center) {
        int* change_k;
        int j;
        double x0;
        double y0;
        double x0_old;
        double y0_old;
        double factor;
        double factor_n_new;
        double* amin_cov;
        int time1;
        // Saved before slots 5 and 6 are zeroed; the fitted offsets are added back to these values
        // below.
        x0_old = solution[5];
        y0_old = solution[6];
        // Both shared counters restart here, which limits gradient_method to 100 iterations for
        // this call.
        f_evaluations = 0;
        n_iterations = 0;
        solution[5] = 0.000000;
        solution[6] = 0.000000;
        change_k = (int*)malloc(28u);
        change_k[0] = 0;
        change_k[1] = 0;
        change_k[3] = 0;
        change_k[5] = 0;
        change_k[6] = 0;
        // Slots 2 and 4 are the only coefficients the descent changes; slots 0, 1 and 3 keep their
        // incoming values.
        change_k[2] = 1;
        change_k[4] = 1;
        time1 = clock();
        if (optimize_center == 1)
        {
            change_k[5] = 1;
            change_k[6] = 1;
            gradient_method(solution, x, y, Nl, Np, Na, change_k, zoom);
        }
        else
        {
            gradient_method(solution, x, y, Nl, Np, Na, change_k, zoom);
        }
        // The elapsed time is computed from two clock readings and then discarded.
        _difftime64(clock(), time1);
        if (optimize_center == 1)
        {
            // The new center is the saved one plus the fitted offsets; with optimize_center off it
            // stays as passed in.
            x0 = x0_old + solution[5];
            y0 = solution[6] + y0_old;
        }
        else
        {
            x0 = x0_old;
            y0 = y0_old;
        }
        // Multiplies coefficient j by factor_n^-j: with factor_n = 100 and Na = 4 the multipliers
        // are 1, 0.01, 1e-4, 1e-6 and 1e-8. j stops at Na, so for Na = 4 slots 5 and 6 are left
        // alone.
        if (optimize_center == 0)
        {
            factor = 1.000000;
            for (j = 0; j <= Na; j = j + 1)
            {
                solution[j] = factor * solution[j];
                factor = factor / factor_n;
            }
        }
        else
        {
            // The factor is recomputed from the xx and yy point sets around the new center before
            // the coefficients are scaled.
            factor_n_new = calculate_factor_n(xx, yy, Nl, Np, x0, y0);
            factor = 1.000000;
            for (j = 0; j <= Na; j = j + 1)
            {
                solution[j] = factor * solution[j];
                factor = factor / factor_n_new;
            }
        }
        solution[5] = x0;
        solution[6] = y0;
        // Copy of the Na + 1 scaled coefficients for the per-line error calls.
        amin_cov = (double*)malloc((uint)(Na * 8 + 8));
        for (j = 0; j < Na + 1; j = j + 1)
        {
            amin_cov[j] = 0.000000;
        }
        for (j = 0; j <= Na; j = j + 1)
        {
            amin_cov[j] = solution[j];
        }
        // These two loops and the distance_function call below compute error measures on xx and
        // yy, and the results are not kept.
        for (j = 0; j < Nl; j = j + 1)
        {
            ami_LensDistortionEnergyError(xx[j], yy[j], Np[j], x0, y0, amin_cov, Na);
        }
        for (j = 0; j < Nl; j = j + 1)
        {
            ami_LensDistortionEnergyError_Vmin(xx[j], yy[j], Np[j], x0, y0, amin_cov, Na);
        }
        distance_function(solution, xx, yy, Nl, Np, Na);
        free((void*)amin_cov);
        free((void*)change_k);
        // Returns 1 whatever the descent found.
        return 1;
    }

    /// <summary>
    /// Prepares a starting model and hands it to optimize with four coefficients. With
    /// optimize_center 0 it resets the model to P = 1, runs the three estimation calls with center
    /// (0, 0) and then optimizes with the center fixed; otherwise it scales the incoming
    /// coefficients down and lets optimize move the center. Always returns 1.
    /// </summary>
    internal static unsafe int algebraic_method_pre_gradient(int Nl, int* Np, double* a, double** x, double** y, double** xx, double** yy, double factor_n, int zoom, int optimize_center, double max_radius) {
        double foo1;
        double foo2;
        double factor;
        // The center in slots 5 and 6 is saved here and written back before optimize, so the value
        // passed in reaches optimize whatever the estimation calls leave in those slots.
        foo1 = a[5];
        foo2 = a[6];
        if (optimize_center == 0)
        {
            // Identity model: with P(r) = 1 no point moves.
            a[0] = 1.000000;
            a[1] = 0.000000;
            a[2] = 0.000000;
            a[3] = 0.000000;
            a[4] = 0.000000;
            // Two calls that differ only in the argument after 4, first 2 and then 4, followed by
            // the two-variable estimate.
            ami_lens_distortion_estimation(x, y, Nl, Np, 0.000000, 0.000000, a, 4, 2, 0.000000, max_radius);
            ami_lens_distortion_estimation(x, y, Nl, Np, 0.000000, 0.000000, a, 4, 4, 0.000000, max_radius);
            ami_lens_distortion_estimation_2v(x, y, Nl, Np, 0.000000, 0.000000, a, 4, 2, 4, 0.000000, max_radius);
            a[5] = foo1;
            a[6] = foo2;
            optimize(a, x, y, xx, yy, Nl, Np, 4, factor_n, zoom, 0);
        }
        else
        {
            // Coefficient k is divided by factor_n^k: with factor_n = 2, a[1] is halved, a[2]
            // quartered, a[3] divided by 8 and a[4] by 16, while a[0] stays as it is.
            factor = 1.000000 / factor_n;
            a[1] = a[1] * factor;
            factor = factor / factor_n;
            a[2] = a[2] * factor;
            factor = factor / factor_n;
            a[3] = a[3] * factor;
            a[4] = factor / factor_n * a[4];
            a[5] = foo1;
            a[6] = foo2;
            optimize(a, x, y, xx, yy, Nl, Np, 4, factor_n, zoom, optimize_center);
        }
        return 1;
    }
    
    /// <summary>
    /// Zeroes the words at offsets 0, 4 and 8 and from 24 to 56; the words at 12, 16 and 20 are not
    /// written and A_0 is not read.
    /// </summary>
    internal static unsafe void pf(ami.az* a, uint A_0) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        *(int*)((nint)a + 24) = 0;
        *(int*)((nint)a + 28) = 0;
        *(int*)((nint)a + 32) = 0;
        *(int*)((nint)a + 36) = 0;
        *(int*)((nint)a + 40) = 0;
        *(int*)((nint)a + 44) = 0;
        *(int*)((nint)a + 48) = 0;
        *(int*)((nint)a + 52) = 0;
        *(int*)((nint)a + 56) = 0;
    }
    
    /// <summary>
    /// Clears the words at offsets 16 and 20, including the one vo tests, before calling pv and
    /// then pu with _Right, 0 and uint.MaxValue; returns a.
    /// </summary>
    [SpecialName]
    internal static unsafe std.ar* pg(std.ar* a, std.ar* _Right) {
        *(int*)((nint)a + 16) = 0;
        *(int*)((nint)a + 20) = 0;
        pv(a, false, 0u);
        pu(a, _Right, 0u, uint.MaxValue);
        return a;
    }
    
    /// <summary>
    /// Counts the bytes of the null-terminated _Ptr before calling pu with that count: an empty
    /// string gives 0, and "abc" leaves eos three bytes past _Ptr, giving 3.
    /// </summary>
    internal static unsafe std.ar* pg(std.ar* a, sbyte* _Ptr) {
        sbyte* eos;
        uint _Count;
        *(int*)((nint)a + 16) = 0;
        *(int*)((nint)a + 20) = 0;
        pv(a, false, 0u);
        // The first byte is tested before the loop because the do loop advances eos before it
        // checks, which would step over a terminator at _Ptr[0].
        if (_Ptr[0] == 0)
        {
            _Count = 0;
        }
        else
        {
            eos = _Ptr;
            do
            {
                eos = eos + 1;
            }
            while (eos[0] != 0);
            _Count = (uint)((nint)eos - (nint)_Ptr);
        }
        pu(a, _Ptr, _Count);
        return a;
    }
    
    internal static unsafe void ph(std.ar* a) {
        pv(a, true, 0u);
    }
    
    /// <summary>
    /// Forwards to pw, which releases the buffer and zeroes all three words.
    /// </summary>
    internal static unsafe void pi(std.ba* a) {
        pw(a);
    }
    
    /// <summary>
    /// Address of byte _Pos counted from the start word; the end word is not consulted, so callers
    /// keep _Pos below what qx reports.
    /// </summary>
    internal static unsafe byte* pj(std.ba* a, uint _Pos) {
        return (byte*)(*(int*)a + (int)_Pos);
    }
    
    internal static unsafe void pk(std.bb* a) {
        px(a);
    }
    
    /// <summary>
    /// Start, end and limit words all zero, the same state pw and the other release helpers leave
    /// behind.
    /// </summary>
    internal static unsafe std.bc* pl(std.bc* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    internal static unsafe void pm(std.bc* a) {
        py(a);
    }
    
    internal static unsafe void pn(std.aw* a) {
        qb(a);
    }
    
    /// <summary>
    /// After adg the end word is set back to the start word, which empties the container while
    /// keeping its buffer.
    /// </summary>
    internal static unsafe void pp(std.aw* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    internal static unsafe void pq(ami.ax* a) {
    }
    
    /// <summary>
    /// Length of the vector held as two doubles. For (3, 4) the squared sum is 25 and the result 5.
    /// A zero sum and a NaN sum both give 0, since the comparison with 0 is false for them.
    /// </summary>
    internal static unsafe double ps(ami.ax* a) {
        double tmp;
        double _x;
        double _y;
        double tmp_2;
        _y = ((double*)a)[1];
        _x = ((double*)a)[0];
        tmp = _x * _x + _y * _y;
        if (tmp > 0.000000)
        {
            // Casting to float before and after Math.Sqrt keeps only about seven significant
            // digits.
            tmp_2 = (float)System.Math.Sqrt((double)(float)tmp);
        }
        else
        {
            tmp_2 = 0.000000;
        }
        return tmp_2;
    }
    
    /// <summary>
    /// Releases the buffer at the start word when there is one and zeroes all three words, so a
    /// second call finds zero and does nothing. px, py, qb, xf, xh, xk, xm and xq repeat this body
    /// for other element types.
    /// </summary>
    internal static unsafe void pw(std.ba* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void px(std.bb* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void py(std.bc* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void qb(std.aw* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    /// <summary>
    /// Copies both floats of pt into a; yt has the same body.
    /// </summary>
    [SpecialName]
    internal static unsafe cv.bi* qk(cv.bi* a, cv.bi* pt) {
        *(float*)a = *(float*)pt;
        *(float*)((nint)a + 4) = *(float*)((nint)pt + 4);
        return a;
    }
    
    [SpecialName]
    internal static unsafe cv.bj* ql(cv.bj* a, cv.bj* sz) {
        *(int*)a = *(int*)sz;
        *(int*)((nint)a + 4) = *(int*)((nint)sz + 4);
        return a;
    }
    
    internal static unsafe std.ba* qs(std.ba* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// Element count for 4-byte elements, (end - start) &gt;&gt; 2: a start of 1000 and an end of
    /// 1012 give 3.
    /// </summary>
    internal static unsafe uint qv(std.bb* a) {
        return (uint)(*(int*)((nint)a + 4) - *(int*)a >> 2);
    }
    
    /// <summary>
    /// Byte count, which is the element count for the 1-byte elements that pj indexes.
    /// </summary>
    internal static unsafe uint qx(std.ba* a) {
        return (uint)(*(int*)((nint)a + 4) - *(int*)a);
    }
    
    /// <summary>
    /// Empties the container without releasing its buffer, the same as pp; rf, ym, yo and yr do
    /// likewise for other types.
    /// </summary>
    internal static unsafe void rd(std.ba* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    internal static unsafe void rf(std.bb* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    /// <summary>
    /// Forwards to rt with the sentry viewed as its base type.
    /// </summary>
    internal static unsafe void rl(std.at.sentry* a) {
        rt((std.at._Sentry_base*)a);
    }
    
    /// <summary>
    /// Stores the constant 1124007936 in word 0 and zeroes the nine words from offset 4 to 36;
    /// nothing from offset 40 on is written.
    /// </summary>
    internal static unsafe void rm(cv.Mat* a) {
        *(int*)a = 1124007936;
        *(int*)((nint)a + 12) = 0;
        *(int*)((nint)a + 8) = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 32) = 0;
        *(int*)((nint)a + 28) = 0;
        *(int*)((nint)a + 24) = 0;
        *(int*)((nint)a + 16) = 0;
        *(int*)((nint)a + 20) = 0;
        *(int*)((nint)a + 36) = 0;
    }
    
    /// <summary>
    /// After rr, the pointer at offset 44 goes to aeu only when it differs from a + 48, so a
    /// pointer aimed at that area inside the object itself is never passed on. aba does the same
    /// for a Mat passed by pointer.
    /// </summary>
    internal static unsafe void rn(cv.Mat* a) {
        rr(a);
        uint _Ptr;
        _Ptr = (uint)*(int*)((nint)a + 44);
        if ((nint)_Ptr != (nint)a + 48)
        {
            aeu((void*)_Ptr);
        }
    }
    
    /// <summary>
    /// Zeroes the six words from offset 16 to 36; A_0 is not read.
    /// </summary>
    internal static unsafe void rp(cv.Mat* a, uint A_0) {
        *(int*)((nint)a + 16) = 0;
        *(int*)((nint)a + 20) = 0;
        *(int*)((nint)a + 24) = 0;
        *(int*)((nint)a + 28) = 0;
        *(int*)((nint)a + 32) = 0;
        *(int*)((nint)a + 36) = 0;
    }
    
    /// <summary>
    /// Works on the sub-object at offset 96, calling rv on it and then adt with it viewed as
    /// std.be.
    /// </summary>
    internal static unsafe void rs(std.cy* a) {
        std.cy* _Addend;
        _Addend = (std.cy*)((nint)a + 96);
        rv(_Addend);
        adt((std.be*)_Addend);
    }
    
    /// <summary>
    /// Proceeds only when aea is non-null and above adz; otherwise returns -1. A value other than
    /// -1 is refused, again with -1, when it differs from the byte just below aea and the flag word
    /// at offset 60 has the 2 bit set. For the byte 'x' against a stored 'y' with that bit set, the
    /// call returns -1 and changes nothing.
    /// </summary>
    internal static unsafe int ry(std.cz* a, int _Meta) {
        if (aea((std.bd*)a) != null && (nuint)aea((std.bd*)a) > (nuint)adz((std.bd*)a))
        {
            if (-1 != _Meta)
            {
                sbyte* tmp;
                tmp = aea((std.bd*)a) - 1;
                if ((sbyte)_Meta != tmp[0] && (*(int*)((nint)a + 60) & 2) != 0)
                {
                    return -1;
                }
            }
            // aee(a, -1) runs before the write, so the byte written below lands at the position
            // aea reports after that call.
            aee((std.bd*)a, -1);
            if (-1 != _Meta)
            {
                aea((std.bd*)a)[0] = (sbyte)_Meta;
            }
            // -1 maps to 0 on success, so a successful call never returns the -1 used for refusal.
            if (_Meta == -1)
            {
                return 0;
            }
            return _Meta;
        }
        return -1;
    }
    
    /// <summary>
    /// Returns the byte at aea when aea is below aed. Otherwise, when the flag word at offset 60
    /// lacks the 4 bit, aec is non-null, and either aec or the word at offset 56 lies above aea, it
    /// raises the word at 56 to at least aec, calls aef with that word as the third pointer, and
    /// returns the byte at aea. Every other case returns -1.
    /// </summary>
    internal static unsafe int rz(std.cz* a) {
        if (aea((std.bd*)a) == null)
        {
            return -1;
        }
        if ((nuint)aea((std.bd*)a) < (nuint)aed((std.bd*)a))
        {
            // The cast to byte keeps values 0x80 and above positive, so they cannot be taken for
            // -1.
            return (byte)(aea((std.bd*)a)[0]);
        }
        if ((*(int*)((nint)a + 60) & 4) == 0 && aec((std.bd*)a) != null)
        {
            if ((nuint)aec((std.bd*)a) > (nuint)aea((std.bd*)a) || !((uint)*(int*)((nint)a + 56) <= (nuint)aea((std.bd*)a)))
            {
                if (!((uint)*(int*)((nint)a + 56) >= (nuint)aec((std.bd*)a)))
                {
                    *(int*)((nint)a + 56) = (int)aec((std.bd*)a);
                }
                aef((std.bd*)a, adz((std.bd*)a), aea((std.bd*)a), (sbyte*)*(int*)((nint)a + 56));
                return (byte)(aea((std.bd*)a)[0]);
            }
        }
        return -1;
    }
    
    /// <summary>
    /// When the flag word at offset 60 has the 1 bit, the buffer adz reports is deleted. Then the
    /// pointers set through aef and aei are cleared, the word at offset 56 is zeroed, and ANDing
    /// the flag word with -2 clears only that 1 bit, so a later call does not delete the buffer
    /// again.
    /// </summary>
    internal static unsafe void sg(std.cz* a) {
        if ((*(int*)((nint)a + 60) & 1) != 0)
        {
            if (aec((std.bd*)a) != null)
            {
                aeg((std.bd*)a);
            }
            else
            {
                aed((std.bd*)a);
            }
            adz((std.bd*)a);
            delete((void*)adz((std.bd*)a));
        }
        aef((std.bd*)a, null, null, null);
        aei((std.bd*)a, null, null);
        *(int*)((nint)a + 56) = 0;
        *(int*)((nint)a + 60) = *(int*)((nint)a + 60) & -2;
    }
    
    /// <summary>
    /// Turns _Mode bits into flag values: start at 4 unless _Mode has 1, add 2 unless _Mode has 2,
    /// add 8 for 8 and 16 for 4. _Mode 1 gives 2, _Mode 2 gives 4, _Mode 3 gives 0 and _Mode 10
    /// gives 12. The values 2 and 4 are the bits ry and rz test in the flag word.
    /// </summary>
    internal static unsafe int sj(std.cz* a, int _Mode) {
        int result;
        int tmp_3;
        result = 0;
        if ((_Mode & 1) != 0)
        {
            tmp_3 = result;
        }
        else
        {
            tmp_3 = 4;
        }
        result = tmp_3;
        if ((_Mode & 2) == 0)
        {
            result = result | 2;
        }
        if ((_Mode & 8) != 0)
        {
            result = result | 8;
        }
        if ((_Mode & 4) != 0)
        {
            result = result | 16;
        }
        return result;
    }
    
    internal static unsafe void sm(std.cs* A_0) {
    }
    
    internal static unsafe void sw(std.ct* A_0) {
    }
    
    internal static unsafe cv.bi* qk(cv.bi* a, float _x, float _y) {
        *(float*)a = _x;
        *(float*)((nint)a + 4) = _y;
        return a;
    }
    
    internal static unsafe cv.bj* ql(cv.bj* a, int _width, int _height) {
        *(int*)a = _width;
        *(int*)((nint)a + 4) = _height;
        return a;
    }
    
    /// <summary>
    /// v0 in the first double and zero in the other three; yw instead repeats one value in all
    /// four.
    /// </summary>
    internal static unsafe cv.av* sy(cv.av* a, double v0) {
        *(double*)a = v0;
        *(double*)((nint)a + 24) = 0.000000;
        *(double*)((nint)a + 16) = 0.000000;
        *(double*)((nint)a + 8) = 0.000000;
        return a;
    }
    
    internal static unsafe cv.av* sy(cv.av* a) {
        *(double*)((nint)a + 24) = 0.000000;
        *(double*)((nint)a + 16) = 0.000000;
        *(double*)((nint)a + 8) = 0.000000;
        *(double*)a = 0.000000;
        return a;
    }
    
    /// <summary>
    /// Writes two ints; ta with no coordinates writes zeros and yx copies another point.
    /// </summary>
    internal static unsafe cv.bk* ta(cv.bk* a, int _x, int _y) {
        *(int*)a = _x;
        *(int*)((nint)a + 4) = _y;
        return a;
    }
    
    /// <summary>
    /// Four ints in the order x, y, width, height, the layout that za, zb and wq read.
    /// </summary>
    internal static unsafe cv.cm* tb(cv.cm* a, int _x, int _y, int _width, int _height) {
        *(int*)a = _x;
        *(int*)((nint)a + 4) = _y;
        *(int*)((nint)a + 8) = _width;
        *(int*)((nint)a + 12) = _height;
        return a;
    }
    
    /// <summary>
    /// Advances the iterator: when word 0 is non-zero, the pointer word at offset 8 moves forward
    /// by the step in word 4, and if it reaches or passes the word at offset 16 the move is undone
    /// and ahe(a, 1, true) is called. A zero word 0 leaves the iterator as it was.
    /// </summary>
    internal static unsafe cv.MatConstIterator* tf(cv.MatConstIterator* a) {
        if (*(int*)a != 0)
        {
            int _Count;
            int _Ptr;
            _Count = *(int*)((nint)a + 4);
            *(int*)((nint)a + 8) = *(int*)((nint)a + 8) + _Count;
            _Ptr = *(int*)((nint)a + 8);
            // The addresses are compared as unsigned values.
            if ((uint)_Ptr >= (uint)*(int*)((nint)a + 16))
            {
                *(int*)((nint)a + 8) = _Ptr - _Count;
                ahe(a, 1, true);
            }
        }
        return a;
    }
    
    /// <summary>
    /// All four doubles become double.MaxValue, written through yw.
    /// </summary>
    internal static unsafe cv.av* tg(cv.av* a) {
        yw(a, double.MaxValue);
        return a;
    }
    
    /// <summary>
    /// Packs four characters into an int with c1 in the low byte. 'A', 'B', 'C', 'D' (65, 66, 67,
    /// 68) give 68 * 2^24 + 67 * 2^16 + 66 * 256 + 65, hex 44434241. The byte casts limit c1 to c3
    /// to 0 to 255, while c4 keeps its sign.
    /// </summary>
    internal static int CV_FOURCC(sbyte c1, sbyte c2, sbyte c3, sbyte c4) {
        return ((c4 * 256 + ((byte)c3)) * 256 + ((byte)c2)) * 256 + ((byte)c1);
    }
    
    /// <summary>
    /// Clears only the word at offset 2304; to also clears the one at 2300.
    /// </summary>
    internal static unsafe void tn(g.ImageFrameSource* a) {
        *(int*)((nint)a + 2304) = 0;
    }

    internal static unsafe void to(g.ImageFrameSource* a) {
        *(int*)((nint)a + 2300) = 0;
        *(int*)((nint)a + 2304) = 0;
    }
    
    /// <summary>
    /// Zeroes the three container words; A_0 is not read, and tx and ui below likewise ignore it.
    /// </summary>
    internal static unsafe void tt(std.dn* a, uint A_0) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
    }
    
    internal static unsafe void tx(cv.VideoCapture* a, uint A_0) {
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
    }
    
    /// <summary>
    /// Zeroes two runs of six words, offsets 32 to 52 and 88 to 108, and nothing else.
    /// </summary>
    internal static unsafe void ui(cv.BackgroundSubtractorMOG2* a, uint A_0) {
        *(int*)((nint)a + 32) = 0;
        *(int*)((nint)a + 36) = 0;
        *(int*)((nint)a + 40) = 0;
        *(int*)((nint)a + 44) = 0;
        *(int*)((nint)a + 48) = 0;
        *(int*)((nint)a + 52) = 0;
        *(int*)((nint)a + 88) = 0;
        *(int*)((nint)a + 92) = 0;
        *(int*)((nint)a + 96) = 0;
        *(int*)((nint)a + 100) = 0;
        *(int*)((nint)a + 104) = 0;
        *(int*)((nint)a + 108) = 0;
    }
    
    /// <summary>
    /// Blocks the calling thread for the given number of milliseconds.
    /// </summary>
    internal static void ut(int MilliSeconds) {
        Thread.Sleep(MilliSeconds);
    }
    
    /// <summary>
    /// A value of 1 at offset 24 suppresses the update. Word 0 is read through GetEventHandler and
    /// the word at offset 4 through GetVideoStabilizer. The fields are copied onto the handler
    /// before the Invoke call, so the managed side reads this call's values.
    /// </summary>
    internal static unsafe void uu(opencvewf.PluginVSState* Plugin) {
        if (*(int*)((nint)Plugin + 24) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            // The three fields come from offsets 8, 12 and 52; each assignment calls
            // GetEventHandler again, rebuilding the handle from word 0.
            GetEventHandler(h).Progress = *(int*)((nint)Plugin + 8);
            GetEventHandler(h).ProgressMax = *(int*)((nint)Plugin + 12);
            GetEventHandler(h).duration = *(int*)((nint)Plugin + 52);
            GetVideoStabilizer((VideoStabilizerHolder*)*(int*)((nint)Plugin + 4)).InvokeProcessUpdate();
        }
    }
    
    internal static unsafe void uw(opencvewf.PluginVSState* Plugin) {
        // Same pattern as uu for save progress: offsets 16 and 20 go to SaveProgress and
        // SaveProgressMax, then InvokeSaveStabilizedUpdate runs on the object held at offset 4,
        // unless offset 24 holds 1.
        if (*(int*)((nint)Plugin + 24) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).SaveProgress = *(int*)((nint)Plugin + 16);
            GetEventHandler(h).SaveProgressMax = *(int*)((nint)Plugin + 20);
            GetVideoStabilizer((VideoStabilizerHolder*)*(int*)((nint)Plugin + 4)).InvokeSaveStabilizedUpdate();
        }
    }
    
    internal static unsafe void va(opencvewf.PluginSRState* Plugin) {
        // Save progress for a super-resolution state, with the same offsets and skip flag as uw,
        // ending in InvokeSaveUpdate.
        if (*(int*)((nint)Plugin + 24) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).SaveProgress = *(int*)((nint)Plugin + 16);
            GetEventHandler(h).SaveProgressMax = *(int*)((nint)Plugin + 20);
            GetSuperResoluter((SuperResoluterHolder*)*(int*)((nint)Plugin + 4)).InvokeSaveUpdate();
        }
    }

    internal static unsafe void vd(opencvewf.PluginIMState* Plugin) {
        // The same forwarding as va for an image manipulator state.
        if (*(int*)((nint)Plugin + 24) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).SaveProgress = *(int*)((nint)Plugin + 16);
            GetEventHandler(h).SaveProgressMax = *(int*)((nint)Plugin + 20);
            GetImageManipulator((ImageManipulatorHolder*)*(int*)((nint)Plugin + 4)).InvokeSaveUpdate();
        }
    }

    internal static unsafe void vf(opencvewf.PluginMDState* Plugin) {
        // In the motion detector state the skip flag sits at offset 32; offsets 24 and 28 carry
        // the scan progress that vg forwards.
        if (*(int*)((nint)Plugin + 32) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).SaveProgress = *(int*)((nint)Plugin + 16);
            GetEventHandler(h).SaveProgressMax = *(int*)((nint)Plugin + 20);
            GetMotionDetector((MotionDetectorHolder*)*(int*)((nint)Plugin + 4)).InvokeSaveUpdate();
        }
    }

    internal static unsafe void vg(opencvewf.PluginMDState* Plugin) {
        // Scan progress from offsets 24 and 28, followed by InvokeScanUpdate, under the same skip
        // flag at 32.
        if (*(int*)((nint)Plugin + 32) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).ScanProgress = *(int*)((nint)Plugin + 24);
            GetEventHandler(h).ScanProgressMax = *(int*)((nint)Plugin + 28);
            GetMotionDetector((MotionDetectorHolder*)*(int*)((nint)Plugin + 4)).InvokeScanUpdate();
        }
    }

    internal static unsafe void vl(opencvewf.PluginFAState* Plugin) {
        // Frame averager state: skip flag at offset 32 as in vf, save progress from offsets 16 and
        // 20.
        if (*(int*)((nint)Plugin + 32) != 1) {
            EventHandlerHolder* h;
            h = (EventHandlerHolder*)*(int*)Plugin;
            GetEventHandler(h).SaveProgress = *(int*)((nint)Plugin + 16);
            GetEventHandler(h).SaveProgressMax = *(int*)((nint)Plugin + 20);
            GetFrameAverager((FrameAveragerHolder*)*(int*)((nint)Plugin + 4)).InvokeSaveUpdate();
        }
    }

    /// <summary>
    /// True when the word at offset 16 is zero, the word that pg clears before filling.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool vo(std.ar* a) {
        return *(int*)((nint)a + 16) == 0;
    }
    
    internal static unsafe std.cr* vp(std.cr* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// Starts from the empty state, then passes _Count to xb.
    /// </summary>
    internal static unsafe std.cr* vp(std.cr* a, uint _Count) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        xb(a, _Count);
        return a;
    }
    
    internal static unsafe void vq(std.cr* a) {
        xc(a);
    }
    
    /// <summary>
    /// Address of element _Pos with 56-byte elements, the stride xr divides by: element 2 is at
    /// start + 112.
    /// </summary>
    internal static unsafe cv.Mat* vr(std.cr* a, uint _Pos) {
        return (cv.Mat*)((int)(_Pos * 56u) + *(int*)a);
    }
    
    /// <summary>
    /// Starts from the empty state, then passes _Count to xd.
    /// </summary>
    internal static unsafe std.bc* pl(std.bc* a, uint _Count) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        xd(a, _Count);
        return a;
    }
    
    internal static unsafe std.cq* vs(std.cq* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// Appends one 8-byte int pair at the end word and advances the end by 8, first calling xe when
    /// the end has reached the limit word. The source value is handled in two ways depending on
    /// whether it lies inside the container's own elements.
    /// </summary>
    internal static unsafe void vt(std.cq* a, cv.bk* _Val) {
        cv.bk* _Mylast;
        cv.bk* _Dest;
        cv.bk* tmp_2;
        bool _Ctorflag;
        uint _Myend;
        _Myend = (uint)*(int*)((nint)a + 4);
        // _Val within [start, end) lives in this container, so its index is kept and the source is
        // found again from word 0 after the xe call rather than reused.
        if ((nuint)_Val < _Myend && (uint)*(int*)a <= (nuint)_Val)
        {
            nint _Idx;
            // Index in 8-byte elements: _Val at start + 16 gives 2.
            _Idx = ((nint)_Val - *(int*)a) >> 3;
            if ((int)_Myend == *(int*)((nint)a + 8))
            {
                xe(a, 1u);
            }
            tmp_2 = (cv.bk*)(_Idx * 8 + *(int*)a);
            _Mylast = (cv.bk*)*(int*)((nint)a + 4);
            _Dest = _Mylast;
            _Ctorflag = false;
            try
            {
                // With a null end pointer the copy is skipped, but the end word still advances by
                // 8.
                if (_Mylast != null)
                {
                    *(int*)_Mylast = *(int*)tmp_2;
                    *(int*)((nint)_Mylast + 4) = *(int*)((nint)tmp_2 + 4);
                }
                _Ctorflag = true;
            }
            finally
            {
                // _Ctorflag stays false only if the copy did not complete; the finally block then
                // calls the two-argument delete, which does nothing.
                if (!_Ctorflag)
                {
                    delete((void*)_Dest, (void*)_Mylast);
                }
            }
            *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 8;
        }
        else
        {
            // A source outside the container is read through _Val directly after the xe call.
            if ((int)_Myend == *(int*)((nint)a + 8))
            {
                xe(a, 1u);
            }
            _Mylast = (cv.bk*)*(int*)((nint)a + 4);
            _Dest = _Mylast;
            _Ctorflag = false;
            try
            {
                if (_Mylast != null)
                {
                    *(int*)_Mylast = *(int*)_Val;
                    *(int*)((nint)_Mylast + 4) = *(int*)((nint)_Val + 4);
                }
                _Ctorflag = true;
            }
            finally
            {
                if (!_Ctorflag)
                {
                    delete((void*)_Dest, (void*)_Mylast);
                }
            }
            *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 8;
        }
    }
    
    internal static unsafe void vu(std.cq* a) {
        xf(a);
    }
    
    /// <summary>
    /// Address of element _Pos with 8-byte elements; vt's index arithmetic uses the same stride.
    /// </summary>
    internal static unsafe cv.bk* vv(std.cq* a, uint _Pos) {
        return (cv.bk*)((int)(_Pos * 8u) + *(int*)a);
    }
    
    internal static unsafe std.dn* vw(std.dn* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    internal static unsafe void vy(std.dn* a) {
        xh(a);
    }
    
    /// <summary>
    /// Count of 24-byte TransformParam elements; wa indexes with the same stride.
    /// </summary>
    internal static unsafe uint vz(std.dn* a) {
        return (uint)((*(int*)((nint)a + 4) - *(int*)a) / 24);
    }
    
    internal static unsafe opencvewf.TransformParam* wa(std.dn* a, uint _Pos) {
        return (opencvewf.TransformParam*)((int)(_Pos * 24u) + *(int*)a);
    }
    
    internal static unsafe std.ds* wb(std.ds* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// Starts from the empty state, then passes _Count to xi.
    /// </summary>
    internal static unsafe std.ds* wb(std.ds* a, uint _Count) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        xi(a, _Count);
        return a;
    }
    
    internal static unsafe void wc(std.ds* a) {
        xk(a);
    }
    
    internal static unsafe cv.bi* wd(std.ds* a, uint _Pos) {
        return (cv.bi*)((int)(_Pos * 8u) + *(int*)a);
    }
    
    /// <summary>
    /// Same append as vt for float pairs, with xj in place of xe.
    /// </summary>
    internal static unsafe void we(std.ds* a, cv.bi* _Val) {
        cv.bi* _Mylast;
        cv.bi* _Dest;
        cv.bi* tmp_2;
        bool _Ctorflag;
        uint _Myend;
        _Myend = (uint)*(int*)((nint)a + 4);
        if ((nuint)_Val < _Myend && (uint)*(int*)a <= (nuint)_Val)
        {
            nint _Idx;
            _Idx = ((nint)_Val - *(int*)a) >> 3;
            if ((int)_Myend == *(int*)((nint)a + 8))
            {
                xj(a, 1u);
            }
            tmp_2 = (cv.bi*)(_Idx * 8 + *(int*)a);
            _Mylast = (cv.bi*)*(int*)((nint)a + 4);
            _Dest = _Mylast;
            _Ctorflag = false;
            try
            {
                if (_Mylast != null)
                {
                    *(float*)_Mylast = *(float*)tmp_2;
                    *(float*)((nint)_Mylast + 4) = *(float*)((nint)tmp_2 + 4);
                }
                _Ctorflag = true;
            }
            finally
            {
                if (!_Ctorflag)
                {
                    delete((void*)_Dest, (void*)_Mylast);
                }
            }
            *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 8;
        }
        else
        {
            if ((int)_Myend == *(int*)((nint)a + 8))
            {
                xj(a, 1u);
            }
            _Mylast = (cv.bi*)*(int*)((nint)a + 4);
            _Dest = _Mylast;
            _Ctorflag = false;
            try
            {
                if (_Mylast != null)
                {
                    *(float*)_Mylast = *(float*)_Val;
                    *(float*)((nint)_Mylast + 4) = *(float*)((nint)_Val + 4);
                }
                _Ctorflag = true;
            }
            finally
            {
                if (!_Ctorflag)
                {
                    delete((void*)_Dest, (void*)_Mylast);
                }
            }
            *(int*)((nint)a + 4) = *(int*)((nint)a + 4) + 8;
        }
    }
    
    internal static unsafe std.dt* wf(std.dt* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    internal static unsafe void wh(std.dt* a) {
        xm(a);
    }
    
    /// <summary>
    /// Count of 24-byte Trajectory elements; wj indexes with the same stride.
    /// </summary>
    internal static unsafe uint wi(std.dt* a) {
        return (uint)((*(int*)((nint)a + 4) - *(int*)a) / 24);
    }
    
    internal static unsafe opencvewf.Trajectory* wj(std.dt* a, uint _Pos) {
        return (opencvewf.Trajectory*)((int)(_Pos * 24u) + *(int*)a);
    }
    
    internal static unsafe std.dy* wk(std.dy* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        return a;
    }
    
    /// <summary>
    /// Starts from the empty state, then passes _Count to xn.
    /// </summary>
    internal static unsafe std.dy* wk(std.dy* a, uint _Count) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        xn(a, _Count);
        return a;
    }
    
    internal static unsafe void wl(std.dy* a) {
        xo(a);
    }
    
    /// <summary>
    /// Count of 12-byte elements, each itself a three-word container of the kind yf walks.
    /// </summary>
    internal static unsafe uint wm(std.dy* a) {
        return (uint)((*(int*)((nint)a + 4) - *(int*)a) / 12);
    }
    
    internal static unsafe std.cq* wn(std.dy* a, uint _Pos) {
        return (std.cq*)((int)(_Pos * 12u) + *(int*)a);
    }
    
    /// <summary>
    /// Starts from the empty state, then passes _Count to xp.
    /// </summary>
    internal static unsafe std.cu* wo(std.cu* a, uint _Count) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        xp(a, _Count);
        return a;
    }
    
    internal static unsafe void wp(std.cu* a) {
        xq(a);
    }
    
    /// <summary>
    /// Element _Pos with 16-byte elements, the four-int rectangles that tb writes.
    /// </summary>
    internal static unsafe cv.cm* wq(std.cu* a, uint _Pos) {
        return (cv.cm*)((int)(_Pos * 16u) + *(int*)a);
    }
    
    /// <summary>
    /// Stores a GCHandle for t in the first word. A normal handle keeps t from being collected but
    /// does not pin it. The store as an int assumes 32-bit pointers, as do GetEventHandler, wt and
    /// the other readers.
    /// </summary>
    internal static unsafe EventHandlerHolder* SetEventHandler(EventHandlerHolder* a, opencvewf.opencveventhandler t) {
        System.IntPtr h;
        h = (System.IntPtr)GCHandle.Alloc(t);
        *(int*)a = (int)h.ToPointer();
        return a;
    }
    
    /// <summary>
    /// Turns the first word back into the GCHandle made by SetEventHandler. A zero word makes the
    /// conversion throw InvalidOperationException. wt is identical.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe opencvewf.opencveventhandler GetEventHandler(EventHandlerHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.opencveventhandler)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.opencveventhandler wt(EventHandlerHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.opencveventhandler)h.Target;
    }
    
    /// <summary>
    /// Same read as GetEventHandler, with the cast throwing InvalidCastException if the handle
    /// holds another type. GetSuperResoluter to GetSVM differ only in the target type.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe opencvewf.VideoStabilizer GetVideoStabilizer(VideoStabilizerHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.VideoStabilizer)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.SuperResoluter GetSuperResoluter(SuperResoluterHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.SuperResoluter)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.ImageManipulator GetImageManipulator(ImageManipulatorHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.ImageManipulator)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.MotionDetector GetMotionDetector(MotionDetectorHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.MotionDetector)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.MotionDeblur GetMotionDeblur(MotionDeblurHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.MotionDeblur)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.FrameAverager GetFrameAverager(FrameAveragerHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.FrameAverager)h.Target;
    }
    
    [SecuritySafeCritical]
    internal static unsafe opencvewf.SVM GetSVM(SVMHolder* a) {
        System.IntPtr t = new System.IntPtr(*(int*)a);
        GCHandle h = (GCHandle)t;
        return (opencvewf.SVM)h.Target;
    }
    
    internal static unsafe void xf(std.cq* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void xh(std.dn* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void xk(std.ds* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void xm(std.dt* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    /// <summary>
    /// Before the outer buffer goes, yf releases the buffer of each inner container, since deleting
    /// the outer storage alone does not touch them.
    /// </summary>
    internal static unsafe void xo(std.dy* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            yf(a, (std.cq*)*(int*)a, (std.cq*)*(int*)((nint)a + 4));
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    internal static unsafe void xq(std.cu* a) {
        if (*(int*)a != 0)
        {
            adg((std._Container_base0*)a);
            delete((void*)*(int*)a);
            *(int*)a = 0;
            *(int*)((nint)a + 4) = 0;
            *(int*)((nint)a + 8) = 0;
        }
    }
    
    /// <summary>
    /// Count of 56-byte elements, the stride vr indexes with.
    /// </summary>
    internal static unsafe uint xr(std.cr* a) {
        return (uint)((*(int*)((nint)a + 4) - *(int*)a) / 56);
    }
    
    internal static unsafe void xy(std.dn* a, opencvewf.TransformParam* _First, opencvewf.TransformParam* _Last) {
    }
    
    /// <summary>
    /// Count of 8-byte elements, (end - start) &gt;&gt; 3.
    /// </summary>
    internal static unsafe uint ya(std.ds* a) {
        return (uint)(*(int*)((nint)a + 4) - *(int*)a >> 3);
    }
    
    /// <summary>
    /// Calls xf on each 12-byte element from _First up to _Last; an empty range does nothing. The
    /// do loop needs _Last to be reachable from _First in 12-byte steps.
    /// </summary>
    internal static unsafe void yf(std.dy* a, std.cq* _First, std.cq* _Last) {
        std.cq* _Pnext;
        _Pnext = _First;
        if (_First != _Last)
        {
            do
            {
                xf(_Pnext);
                _Pnext = (std.cq*)((nint)_Pnext + 12);
            }
            while (_Pnext != _Last);
        }
    }
    
    /// <summary>
    /// Count of 16-byte elements, (end - start) &gt;&gt; 4.
    /// </summary>
    internal static unsafe uint yh(std.cu* a) {
        return (uint)(*(int*)((nint)a + 4) - *(int*)a >> 4);
    }
    
    internal static unsafe void ym(std.bc* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    internal static unsafe void yo(std.ds* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    /// <summary>
    /// Like ym, but the inner buffers are released through yf before the end word drops back to the
    /// start.
    /// </summary>
    internal static unsafe void yp(std.dy* a) {
        adg((std._Container_base0*)a);
        yf(a, (std.cq*)*(int*)a, (std.cq*)*(int*)((nint)a + 4));
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    internal static unsafe void yr(std.cu* a) {
        adg((std._Container_base0*)a);
        *(int*)((nint)a + 4) = *(int*)a;
    }
    
    internal static unsafe cv.bi* qk(cv.bi* a) {
        *(float*)a = 0f;
        *(float*)((nint)a + 4) = 0f;
        return a;
    }
    
    internal static unsafe cv.bi* yt(cv.bi* a, cv.bi* pt) {
        *(float*)a = *(float*)pt;
        *(float*)((nint)a + 4) = *(float*)((nint)pt + 4);
        return a;
    }
    
    internal static unsafe cv.bj* yu(cv.bj* a, cv.bj* sz) {
        *(int*)a = *(int*)sz;
        *(int*)((nint)a + 4) = *(int*)((nint)sz + 4);
        return a;
    }
    
    internal static unsafe cv.av* sy(cv.av* a, double v0, double v1, double v2, double v3) {
        *(double*)a = v0;
        *(double*)((nint)a + 8) = v1;
        *(double*)((nint)a + 16) = v2;
        *(double*)((nint)a + 24) = v3;
        return a;
    }
    
    /// <summary>
    /// Fills all four doubles with v0; tg uses it with double.MaxValue.
    /// </summary>
    internal static unsafe cv.av* yw(cv.av* a, double v0) {
        *(double*)a = v0;
        *(double*)((nint)a + 8) = v0;
        *(double*)((nint)a + 16) = v0;
        *(double*)((nint)a + 24) = v0;
        return a;
    }
    
    internal static unsafe cv.bk* ta(cv.bk* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        return a;
    }
    
    internal static unsafe cv.bk* yx(cv.bk* a, cv.bk* pt) {
        *(int*)a = *(int*)pt;
        *(int*)((nint)a + 4) = *(int*)((nint)pt + 4);
        return a;
    }
    
    internal static unsafe cv.cm* tb(cv.cm* a) {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        *(int*)((nint)a + 8) = 0;
        *(int*)((nint)a + 12) = 0;
        return a;
    }
    
    internal static unsafe cv.cm* yz(cv.cm* a, cv.cm* r) {
        *(int*)a = *(int*)r;
        *(int*)((nint)a + 4) = *(int*)((nint)r + 4);
        *(int*)((nint)a + 8) = *(int*)((nint)r + 8);
        *(int*)((nint)a + 12) = *(int*)((nint)r + 12);
        return a;
    }
    
    /// <summary>
    /// Writes the rectangle's first two ints, its x and y, into b.
    /// </summary>
    internal static unsafe cv.bk* za(cv.cm* a, cv.bk* b) {
        *(int*)b = *(int*)a;
        *(int*)((nint)b + 4) = *(int*)((nint)a + 4);
        return b;
    }
    
    /// <summary>
    /// Writes x + width and y + height into b: the rectangle (10, 20, 30, 40) gives (40, 60).
    /// </summary>
    internal static unsafe cv.bk* zb(cv.cm* a, cv.bk* b) {
        *(int*)b = *(int*)((nint)a + 8) + *(int*)a;
        *(int*)((nint)b + 4) = *(int*)((nint)a + 12) + *(int*)((nint)a + 4);
        return b;
    }
    
    /// <summary>
    /// Takes ptr's object and counter into a. ado(y, 1) on the incoming counter runs before aad
    /// handles a's current one, so when a and ptr hold the same counter the +1 call comes before
    /// aad's -1 call. A null counter is left alone.
    /// </summary>
    internal static unsafe cv.dq* zc(cv.dq* a, cv.dq* ptr) {
        int* y;
        y = (int*)*(int*)((nint)ptr + 4);
        if (y != null)
        {
            ado(y, 1);
        }
        aad(a);
        *(int*)a = *(int*)ptr;
        *(int*)((nint)a + 4) = (int)y;
        return a;
    }
    
    internal static unsafe void zd(cv.dp* a) {
        aae(a);
    }
    
    /// <summary>
    /// Square root of an int after conversion to double; a negative input gives NaN.
    /// </summary>
    internal static double ze(int _Left) {
        return System.Math.Sqrt((double)_Left);
    }
    
    /// <summary>
    /// Views a as a Mat and passes rows, cols and the value 6 to pc.
    /// </summary>
    internal static unsafe cv.dr* zf(cv.dr* a, int _rows, int _cols) {
        pc((cv.Mat*)a, _rows, _cols, 6);
        return a;
    }
    
    internal static unsafe void zo(cv.du* a) {
        aaf(a);
    }
    
    /// <summary>
    /// Returns the object pointer in word 0 without touching the counter word; zs, zu and zy do the
    /// same for their types.
    /// </summary>
    internal static unsafe g.ImageFrameSource* zp(cv.du* a) {
        return (g.ImageFrameSource*)*(int*)a;
    }
    
    internal static unsafe void zr(cv.dv* a) {
        aag(a);
    }
    
    internal static unsafe cv.superres.DenseOpticalFlowExt* zs(cv.dv* a) {
        return (cv.superres.DenseOpticalFlowExt*)*(int*)a;
    }
    
    internal static unsafe void zt(cv.dw* a) {
        aah(a);
    }
    
    internal static unsafe cv.superres.SuperResolution* zu(cv.dw* a) {
        return (cv.superres.SuperResolution*)*(int*)a;
    }
    
    /// <summary>
    /// Builds a from p: both words start at zero; when p holds an object, a takes its pointer and
    /// its counter word, and ado(counter, 1) runs if that counter is non-zero. An empty p leaves a
    /// empty.
    /// </summary>
    internal static unsafe cv.dp* zw(cv.dp* a, cv.du* p) {
        int node;
        cv.superres.FrameSource* y;
        uint _My_node;
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        _My_node = (uint)*(int*)p;
        if (_My_node != 0u)
        {
            y = (cv.superres.FrameSource*)_My_node;
            if (y != null)
            {
                *(int*)a = (int)y;
                node = *(int*)((nint)p + 4);
                *(int*)((nint)a + 4) = node;
                if (node != 0)
                {
                    ado((int*)node, 1);
                }
            }
        }
        return a;
    }
    
    internal static unsafe void zx(cv.dx* a) {
        aak(a);
    }
    
    internal static unsafe cv.CLAHE* zy(cv.dx* a) {
        return (cv.CLAHE*)*(int*)a;
    }
    
    /// <summary>
    /// Converts an int point to a float point: (3, -4) becomes (3f, -4f). Ints larger in size than
    /// 2^24 are rounded to the nearest float.
    /// </summary>
    internal static unsafe cv.bi* aab(cv.bk* a, cv.bi* b) {
        *(float*)b = *(int*)a;
        *(float*)((nint)b + 4) = *(int*)((nint)a + 4);
        return b;
    }
    
    /// <summary>
    /// Copies five ints, 20 bytes, from A_0 into a.
    /// </summary>
    [SpecialName]
    internal static unsafe cv.fj* aac(cv.fj* a, cv.fj* A_0) {
        *(int*)a = *(int*)A_0;
        *(int*)((nint)a + 4) = *(int*)((nint)A_0 + 4);
        *(int*)((nint)a + 8) = *(int*)((nint)A_0 + 8);
        *(int*)((nint)a + 12) = *(int*)((nint)A_0 + 12);
        *(int*)((nint)a + 16) = *(int*)((nint)A_0 + 16);
        return a;
    }
    
    /// <summary>
    /// Drops a's share: when the counter word is non-zero, ado(counter, -1) is called, and if it
    /// returns 1, ahd(a) runs and the counter word goes to aeu. Both words are zeroed afterwards,
    /// whether or not a counter was present.
    /// </summary>
    internal static unsafe void aad(cv.dq* a) {
        uint _Ptr;
        _Ptr = (uint)*(int*)((nint)a + 4);
        if (_Ptr != 0u && ado((int*)_Ptr, -1) == 1)
        {
            ahd(a);
            aeu((void*)*(int*)((nint)a + 4));
        }
        *(int*)((nint)a + 4) = 0;
        *(int*)a = 0;
    }
    
    internal static unsafe void aaj(cv.fk* a) {
        aas(a);
    }
    
    /// <summary>
    /// Self-assignment does nothing; otherwise xf releases a's buffer before aaq takes over
    /// _Right's three words.
    /// </summary>
    internal static unsafe std.cq* aap(std.cq* a, std.cq* _Right) {
        if (a != _Right)
        {
            xf(a);
            aaq(a, _Right);
        }
        return a;
    }
    
    /// <summary>
    /// After afk, the three words move to a and are zeroed in _Right, so only a holds the buffer
    /// afterwards.
    /// </summary>
    internal static unsafe void aaq(std.cq* a, std.cq* _Right) {
        afk((std._Container_base0*)a, (std._Container_base0*)_Right);
        *(int*)a = *(int*)_Right;
        *(int*)((nint)a + 4) = *(int*)((nint)_Right + 4);
        *(int*)((nint)a + 8) = *(int*)((nint)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        *(int*)((nint)_Right + 8) = 0;
    }
    
    /// <summary>
    /// Same as rn for a Mat given by pointer; _Al is not read.
    /// </summary>
    internal static unsafe void aba(std.ei* _Al, cv.Mat* _Ptr) {
        rr(_Ptr);
        uint a;
        a = (uint)*(int*)((nint)_Ptr + 44);
        if ((nint)a != (nint)_Ptr + 48)
        {
            aeu((void*)a);
        }
    }
}
