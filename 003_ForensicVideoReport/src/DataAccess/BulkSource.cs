/*
 * Supplies pages of video rows from the shared clDatabase to a paged virtualizing collection.
 * GetItemsAt reads one page through ReadDBPage and builds a BulkItem for each row. Each of the
 * row's four stored image blobs becomes a frozen WPF bitmap 200 pixels wide through ToBitmapImage.
 * Count asks the database for the row total on every read, and the same clDatabase object passed
 * to the constructor serves every query.
 */
using Forensic_Video_Report.Model;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Data;
using System.Windows.Media;
using AlphaChiTech.Virtualization;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using System.Windows;

namespace Forensic_Video_Report.DataAccess
{
    public class BulkSource   : AlphaChiTech.VirtualizingCollection.Interfaces.IPagedSourceProvider<BulkItem>, AlphaChiTech.VirtualizingCollection.Interfaces.IBaseSourceProvider<BulkItem>
                                                                                                                                                                 , AlphaChiTech.VirtualizingCollection.Interfaces.ISynchronized
    {
        private clDatabase dbcl;
        private readonly object syncRoot = new object();
        public BulkSource(ref clDatabase _refclDatabase)
        {
            this.dbcl = _refclDatabase;
        }

        public AlphaChiTech.Virtualization.Pageing.PagedSourceItemsPacket<BulkItem> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            List<BulkItem> items = new List<BulkItem>();
            DataTable tbl = new DataTable();
            // ReadDBPage fills the table for this offset and count. Each row must carry the
            // ROWNUM, VIDEOID, FileName, Thumb and Triple1 to Triple3 columns for the indexing
            // below to succeed.
            this.dbcl.ReadDBPage(ref tbl, pageoffset, count);
            BulkItem row;
            MemoryStream ms;
            MemoryStream ms2,ms3,ms4;
            foreach (DataRow dr in tbl.Rows)
            {
                row = new BulkItem();
                row.ItemLabel = dr["ROWNUM"].ToString();
                // VIDEOID goes through its string form, so a value that is not an integer throws
                // FormatException.
                row.RowID = int.Parse(dr["VIDEOID"].ToString());
                row.VideoName = dr["FileName"].ToString();                    
                ms = new MemoryStream((byte[])dr["Thumb"]);
                row.ImageData = ToBitmapImage(System.Drawing.Image.FromStream(ms));
                ms2 = new MemoryStream((byte[])dr["Triple1"]);
                row.Thumb1 = ToBitmapImage(System.Drawing.Image.FromStream(ms2));
                ms3 = new MemoryStream((byte[])dr["Triple2"]);
                row.Thumb2 = ToBitmapImage(System.Drawing.Image.FromStream(ms3));
                ms4 = new MemoryStream((byte[])dr["Triple3"]);
                row.Thumb3 = ToBitmapImage(System.Drawing.Image.FromStream(ms4));
                items.Add(row);
            }
            // Items is this page's list capped at count rows. LoadedAt stamps the packet with the
            // time of the read.
            return new AlphaChiTech.Virtualization.Pageing.PagedSourceItemsPacket<BulkItem>()
            {
                LoadedAt = DateTime.Now,
                Items = items.Select(items2 => { return items2; }).Skip(0).Take(count)
            };
        }

        public int Count
        {
            // Nothing is cached, so every read of Count runs a database query.
            get { return this.dbcl.RowsCountDB(); }            
        }

        public int IndexOf(BulkItem item)
        {
            // The ROWNUM held in the label, as VideoItemSource returns the item's Position.
            return int.Parse(item.ItemLabel);
        }

        public void OnReset(int count)
        {           
        }

        public bool IsSynchronized
        {
            get
            {
                // Returning false means this source does not claim its members are thread-safe.
                // SyncRoot supplies the object to lock on.
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        public bool Contains(BulkItem item)
        {
            // Always false, so no item is ever found through this source.
            return false;
        }

        public BitmapImage ToBitmapImage(System.Drawing.Image bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // Scales to a width of 200 and keeps the aspect ratio. For example, 640x480
                // becomes 200x150, since 480*200/640 = 150. Integer division truncates the height,
                // and a zero width would throw DivideByZeroException.
                System.Drawing.Bitmap b = new System.Drawing.Bitmap(bitmap, new System.Drawing.Size(200, bitmap.Height * 200 / bitmap.Width));
                b.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole stream during EndInit, so the bitmap stays usable after
                // the using block disposes the stream. Freeze then lets other threads read it.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                bitmapimage.Freeze();
                return bitmapimage;
            }
        }
        
    }
}
