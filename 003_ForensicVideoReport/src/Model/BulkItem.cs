/*
 * Plain holder for one entry's label, video name, row id, a main image and three thumbnails. Each
 * property only reads or writes its backing field. The class raises no change notifications, so a
 * WPF binding reads the values once and does not refresh if they are set afterwards.
 */
using System.Windows;
using System.Data.SQLite;
using System.Windows.Media.Imaging;



namespace Forensic_Video_Report.Model
{
    public class BulkItem
    {
        private string lbl;
        private string _VideoName;
        private int _RowID;
        /// <summary>
        /// The image fields are null until assigned, and a bound WPF Image shows nothing for a null
        /// source.
        /// </summary>
        private BitmapImage _ImageData;
        private BitmapImage _Thumb1;
        private BitmapImage _Thumb3;
        private BitmapImage _Thumb2;
        public string ItemLabel
        {
            get { return lbl; }
            set
            {
                lbl = value;
            }
        }
        public string VideoName
        {
            get { return _VideoName; }
            set
            {
                _VideoName = value;
            }
        }
        public int RowID
        {
            get { return _RowID; }
            set
            {
                _RowID = value;
            }
        }
        public BitmapImage ImageData
        {
            get { return _ImageData; }
            set
            {
                _ImageData = value;
            }
        }
        public BitmapImage Thumb1
        {
            get { return _Thumb1; }
            set
            {
                _Thumb1 = value;
            }
        }
        public BitmapImage Thumb3
        {
            get { return _Thumb3; }
            set
            {
                _Thumb3 = value;
            }
        }
        public BitmapImage Thumb2
        {
            get { return _Thumb2; }
            set
            {
                _Thumb2 = value;
            }
        }
    }


}
