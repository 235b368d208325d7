// Stand-in for the native types of opencvewf's native half (OpenCV 2.4, the MSVC C++ library and
// the plug-in state blocks), which the decompiled managed half reaches only through pointers.
// Each type has the size that the offsets and strides used in Module1 and the opencvewf classes
// imply for the 32-bit build; a type read at no offset is left opaque. Nothing here holds logic.
using System;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct _Container_base0 { }
    /// <summary>std::string: 16-byte buffer, size at 16, capacity at 20.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct ar { }
    /// <summary>std::basic_ostream.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct at
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Sentry_base { }
        [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct sentry { }
    }
    /// <summary>std::locale.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct au { }
    // std::vector of various element types: first, last, end of storage.
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct aw { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ba { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bb { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct bc { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct cq { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct cr { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct cu { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dn { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ds { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dt { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct dy { }
    /// <summary>std::basic_streambuf.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct bd { }
    /// <summary>std::basic_ios.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct be { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct cs { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct ct { }
    /// <summary>A file stream: its basic_ios sits at offset 96.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 100)] internal struct cy { }
    /// <summary>std::basic_filebuf: flags word at offset 60.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 64)] internal struct cz { }
    [StructLayout(LayoutKind.Sequential, Size = 1)] internal struct ei { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct error_category { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct error_code { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct error_condition { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ios_base { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct locale
    {
        [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct id { }
    }
}

namespace cv
{
    /// <summary>cv::Mat: header words to offset 44, inline step buffer at 48, 56-byte stride.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct Mat { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct MatConstIterator { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct VideoCapture { }
    [StructLayout(LayoutKind.Sequential, Size = 112)] internal struct BackgroundSubtractorMOG2 { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct Algorithm { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AlgorithmInfo { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CLAHE { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct Exception { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _InputArray { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _OutputArray { }
    /// <summary>cv::Scalar: four doubles.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct av { }
    /// <summary>cv::Point2f.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bi { }
    /// <summary>cv::Size.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bj { }
    /// <summary>cv::Point.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct bk { }
    /// <summary>cv::Rect.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct cm { }
    // cv::Ptr<T>: object word and reference-count word.
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dp { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dq { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct du { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dv { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dw { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct dx { }
    /// <summary>cv::Mat_&lt;double&gt;, a Mat.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct dr { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct fj { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct fk { }
}

namespace cv.superres
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct FrameSource { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct DenseOpticalFlowExt { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SuperResolution { }
}

namespace ami
{
    /// <summary>A two-component double vector.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ax { }
    [StructLayout(LayoutKind.Sequential, Size = 60)] internal struct az { }
}

namespace g
{
    /// <summary>The super-resolution frame source: counters at 2300 and 2304.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 2308)] internal struct ImageFrameSource { }
}

// Holders of one GCHandle word each (made by new(4)): one for the event handler, and one for
// each owning class.
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct EventHandlerHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct VideoStabilizerHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SuperResoluterHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ImageManipulatorHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MotionDetectorHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MotionDeblurHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct FrameAveragerHolder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SVMHolder { }
[StructLayout(LayoutKind.Sequential, Size = 112)] internal struct _IplImage { }
[StructLayout(LayoutKind.Sequential)] internal struct CvSize { public int width; public int height; }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct type_info { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _s__ThrowInfo { }

namespace opencvewf
{
    // The plug-in state blocks, sized as the constructors malloc them.
    [StructLayout(LayoutKind.Sequential, Size = 60)] internal struct PluginVSState { }
    [StructLayout(LayoutKind.Sequential, Size = 192)] internal struct PluginSRState { }
    [StructLayout(LayoutKind.Sequential, Size = 232)] internal struct PluginIMState { }
    [StructLayout(LayoutKind.Sequential, Size = 232)] internal struct PluginMDState { }
    [StructLayout(LayoutKind.Sequential, Size = 72)] internal struct PluginMDBLState { }

    /// <summary>
    /// FrameAverager's block. The managed half writes the slots and parameters at fixed offsets;
    /// the native half keeps its counters and the video's facts in the words between them.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 232)]
    internal struct PluginFAState
    {
        [FieldOffset(0x00)] public int gc;
        [FieldOffset(0x04)] public int gc_event;
        [FieldOffset(0x08)] public int Progress;
        [FieldOffset(0x0C)] public int ProgressMax;
        [FieldOffset(0x10)] public int SaveProgress;
        [FieldOffset(0x14)] public int SaveProgressMax;
        [FieldOffset(0x18)] public int ScanProgress;
        [FieldOffset(0x1C)] public int ScanProgressMax;
        [FieldOffset(0x20)] public int Released;
        [FieldOffset(0x24)] public int fps;
        [FieldOffset(0x28)] public int duration;
        [FieldOffset(0x2C)] public int currentposition;
        [FieldOffset(0x30)] public int width;
        [FieldOffset(0x34)] public int height;
        [FieldOffset(0x38)] public int crop;
        [FieldOffset(0x3C)] public int x;
        [FieldOffset(0x40)] public int y;
        [FieldOffset(0x44)] public int w;
        [FieldOffset(0x48)] public int h;
        [FieldOffset(0x50)] public long Position;
        [FieldOffset(0x58)] public int avg_frames;
        [FieldOffset(0x5C)] public int avg_begin;
        [FieldOffset(0x60)] public int avg_end;
        [FieldOffset(0x68)] public double Brightness;
        [FieldOffset(0x70)] public double Contrast;
        [FieldOffset(0x78)] public double Gamma;
        [FieldOffset(0x80)] public int Deinterlace;
        [FieldOffset(0x84)] public int DeinterlaceReverse;
        [FieldOffset(0x88)] public int Rotation;
        [FieldOffset(0x8C)] public int clahe_active;
        [FieldOffset(0x90)] public double clahe_dens;
        [FieldOffset(0x98)] public int clahe_size;
        [FieldOffset(0x9C)] public int avg_x;
        [FieldOffset(0xA0)] public int avg_y;
        [FieldOffset(0xA4)] public int avg_w;
        [FieldOffset(0xA8)] public int avg_h;
    }

    /// <summary>
    /// DeWarp's block (152 bytes as malloc'd). The two handle cells come first, each given a
    /// pointer's width; blur_snr fills the gap before the doubles so the block fits 152 bytes with
    /// 8-byte pointers too.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 152)]
    internal struct PluginDWPState
    {
        public IntPtr gc_event;
        public IntPtr gc;
        public double Brightness;
        public double Contrast;
        public double Gamma;
        public int Rotation;
        public int Deinterlace;
        public int DeinterlaceReverse;
        public int blur_snr;
        public double px1, py1, px2, py2, px3, py3, px4, py4;
        public double ppx, ppy;
        public double blur_length;
        public double blur_rotation;
    }

    /// <summary>SVM's block (64 bytes as malloc'd): the first eight fields of DeWarp's.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct PluginSVMState
    {
        public IntPtr gc_event;
        public IntPtr gc;
        public double Brightness;
        public double Contrast;
        public double Gamma;
        public int Rotation;
        public int Deinterlace;
        public int DeinterlaceReverse;
    }

    /// <summary>VideoStabilizer's per-frame transform: dx, dy, da (24-byte stride).</summary>
    [StructLayout(LayoutKind.Sequential)] internal struct TransformParam { public double dx, dy, da; }
    /// <summary>VideoStabilizer's accumulated trajectory: x, y, a (24-byte stride).</summary>
    [StructLayout(LayoutKind.Sequential)] internal struct Trajectory { public double x, y, a; }

    // Holders of one GCHandle word, made by op_New(4).
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct FrameAveragerRoot { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MotionDeblurRoot { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MotionDetectorRoot { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct EventHandlerRoot { }
}
