using System;
using System.IO;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace Forensic_Video_Report.PDFLib
{
    /// <summary>
    /// Puts a picture held in memory (a JPEG frame from the case file) into a report table cell.
    /// MigraDocCore takes pictures through an image source; the ImageSharp one of PdfSharpCore is
    /// set up on first use.
    /// </summary>
    public static class CellImage
    {
        private static readonly object ImageSourceLock = new object();

        /// <summary>
        /// The bytes are copied, so the stream stays where it is and can be read again by the
        /// caller. The picture is written into the PDF as JPEG at the highest quality.
        /// </summary>
        public static MigraDocCore.DocumentObjectModel.Shapes.Image AddImage(this Cell cell, MemoryStream stream)
        {
            lock (ImageSourceLock)
            {
                if (ImageSource.ImageSourceImpl == null)
                    ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
            byte[] picture = stream.ToArray();
            return cell.AddImage(ImageSource.FromBinary(Guid.NewGuid().ToString(), () => picture, 100));
        }
    }
}
