/*
 * Supplies VideoItem objects page by page to a virtualizing collection. Each GetItemsAt call asks
 * the shared database object for one page of rows and turns every row into a VideoItem, and Count
 * asks it for the total. ToBitmapImage is a separate helper that shrinks a GDI+ image to a frozen
 * 200-pixel-wide WPF image.
 */
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using Forensic_Video_Report.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;


namespace Forensic_Video_Report.DataAccess
{
    class VideoItemSource : IPagedSourceProvider<VideoItem>, ISynchronized
    {
        private clDatabase dbcl;

        private int _pageoffset;
        private int _count;
        public VideoItemSource(ref clDatabase _refclDatabase)
        {
            this.dbcl = _refclDatabase;
        }
        public PagedSourceItemsPacket<VideoItem> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {

            List<VideoItem> _videos = new List<VideoItem>();

            DataTable dt = new DataTable();


            // Fills dt with the rows for the requested page. The loop reads whatever rows come
            // back, so a short last page just yields fewer items.
            dbcl.ReadDBPage(ref dt, pageoffset, count);

            foreach (DataRow dr in dt.Rows)
            {
                // The stream is left open because a GDI+ Image made by FromStream needs its stream
                // for as long as the image lives.
                MemoryStream ms = new MemoryStream((byte[])dr["Thumb"]);

                // Integer columns are unboxed as long and then narrowed, since unboxing a boxed
                // long straight to int throws. Every string column read here must be non-null:
                // casting DBNull to string throws, and the whole page fails.
                VideoItem vi = new VideoItem((int)(long)dr["VIDEOID"], (int)(long)dr["ROWNUM"], (string)dr["FullName"], (string)dr["FileName"], (string)dr["Duration"], Image.FromStream(ms), (string)dr["Width"], (string)dr["Height"]);
                vi.IsExisting = System.IO.File.Exists((string)dr["FullName"]) ? true : false;
                // An empty string clears the flag; any other text sets it and is also kept in
                // TrueAntiStegano below.
                vi.isTrueAntiStegano = string.IsNullOrEmpty((string)dr["TrueAntiStegano"])? false:true;
                vi.TrueAntiStegano = (string)dr["TrueAntiStegano"];
                vi.IsHasReport = (int)(long)dr["HASREPORT"] > 0 ? true : false;
                vi.IsHasFrames = (int)(long)dr["HASFRAMES"] > 0 ? true : false;
                vi.FrameProgressValue = (int)(long)dr["FRAMESPROGRESS"];
                vi.ReportProgressValue = (int)(long)dr["REPORTPROGRESS"];
                vi.IsPlugin = (int)(long)dr["IsPlugin"] > 0 ? true : false;
                vi.PluginExternID = (int)(long)dr["PluginExternID"];
                vi.IsReportPending = (int)(long)dr["IsReportPending"] > 0 ? true : false;
                vi.IsSegmentationPending = (int)(long)dr["IsSegmentationPending"] > 0 ? true : false;
                vi.Evidence = (string)dr["Evidence"];
                _videos.Add(vi);
            }

            // Skip(0).Take(count) passes the built items through unchanged but caps the packet at
            // count items.
            return new PagedSourceItemsPacket<VideoItem>()
            {
                LoadedAt = DateTime.Now,
                Items = _videos.Select(items => items)
                               .Skip(0)
                               .Take(count)
            };

        }
        /// <summary>
        /// Queries the database on every read rather than caching the total.
        /// </summary>
        public int Count
        {
            get
            {
                return dbcl.RowsCountDB();
            }
        }

        public int IndexOf(VideoItem item)
        {
            return item.Position;
        }



        public void OnReset(int count)
        {

        }


        public int OnAppend(object item, object timestamp)
        {

            return 0;
        }

        public bool IsSynchronized
        {
            get {

                return false;

            }
        }

        public object SyncRoot {

            get {
                return this;
            }
        }

        public bool Contains(VideoItem item)
        {
            return false;
        }

        public BitmapImage ToBitmapImage(System.Drawing.Image bitmap)
        {
            using (var memory = new MemoryStream())
            {


                // Width is fixed at 200 and height keeps the aspect ratio, computed in decimal and
                // then truncated: a 1920x1080 image gives 1080*200/1920 = 112.5, so the result is
                // 200x112.
                Bitmap bmp = new Bitmap(bitmap, new Size((int)200, (int)(((decimal)bitmap.Height * (decimal)200) / (decimal)bitmap.Width)));

                bmp.Save(memory, System.Drawing.Imaging.ImageFormat.Png);



                memory.Position = 0;



                var bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();

                bitmapImage.StreamSource = memory;

                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the stream. Freeze then lets it be used from threads
                // other than the one that created it.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                bitmapImage.EndInit();

                bitmapImage.Freeze();



                return bitmapImage;

            }
        }
    }
}
