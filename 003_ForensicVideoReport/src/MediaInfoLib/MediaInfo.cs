using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Forensic_Video_Report.MediaInfoLib
{
    /// <summary>
    /// The kinds of stream MediaInfo reports, numbered as the library numbers them.
    /// </summary>
    public enum StreamKind
    {
        General,
        Video,
        Audio,
        Text,
        Other,
        Image,
        Menu
    }

    /// <summary>
    /// Reads the properties of a media file through the MediaInfo library (MediaInfo.dll on
    /// Windows; under Mono ForensicVideoReport.exe.config maps the name to libmediainfo.so.0).
    /// The narrow-character entry points are used with the library switched to UTF-8, so paths
    /// and values pass the same way on every system.
    /// </summary>
    public class MediaInfo : IDisposable
    {
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_New();
        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfoA_Delete(IntPtr Handle);
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Open(IntPtr Handle, byte[] FileName);
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Open_Buffer_Finalize(IntPtr Handle);
        [DllImport("MediaInfo.dll")]
        private static extern void MediaInfoA_Close(IntPtr Handle);
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Get(IntPtr Handle, IntPtr StreamKind, IntPtr StreamNumber, byte[] Parameter, IntPtr KindOfInfo, IntPtr KindOfSearch);
        [DllImport("MediaInfo.dll")]
        private static extern IntPtr MediaInfoA_Option(IntPtr Handle, byte[] Option, byte[] Value);

        /// <summary>
        /// KindOfInfo asking for the value of a parameter (MediaInfo's Info_Text).
        /// </summary>
        private const int InfoText = 1;
        /// <summary>
        /// KindOfSearch: the parameter is looked up by its name (MediaInfo's Info_Name).
        /// </summary>
        private const int InfoName = 0;

        private IntPtr Handle;

        public MediaInfo()
        {
            Handle = MediaInfoA_New();
            MediaInfoA_Option(Handle, Utf8("CharSet"), Utf8("UTF-8"));
        }

        ~MediaInfo()
        {
            Delete();
        }

        public void Dispose()
        {
            Delete();
            GC.SuppressFinalize(this);
        }

        private void Delete()
        {
            if (Handle != IntPtr.Zero)
            {
                MediaInfoA_Delete(Handle);
                Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Opens and parses the file; 1 when it was read, 0 when not (missing or unreadable).
        /// </summary>
        public int Open(string FileName)
        {
            return (int)MediaInfoA_Open(Handle, Utf8(FileName));
        }

        public int Open_Buffer_Finalize()
        {
            return (int)MediaInfoA_Open_Buffer_Finalize(Handle);
        }

        public void Close()
        {
            MediaInfoA_Close(Handle);
        }

        /// <summary>
        /// The value of Parameter in stream StreamNumber of the kind; empty when the file has no
        /// such stream or value.
        /// </summary>
        public string Get(StreamKind StreamKind, int StreamNumber, string Parameter)
        {
            return FromUtf8(MediaInfoA_Get(Handle, (IntPtr)StreamKind, (IntPtr)StreamNumber, Utf8(Parameter), (IntPtr)InfoText, (IntPtr)InfoName));
        }

        public string Option(string Option, string Value)
        {
            return FromUtf8(MediaInfoA_Option(Handle, Utf8(Option), Utf8(Value)));
        }

        private static byte[] Utf8(string Text)
        {
            return Encoding.UTF8.GetBytes((Text ?? "") + "\0");
        }

        private static string FromUtf8(IntPtr Text)
        {
            if (Text == IntPtr.Zero)
                return "";
            int length = 0;
            while (Marshal.ReadByte(Text, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(Text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
