/*
 * A typed DataSet of three tables that share one four-column layout defined in MediaInfoTable.
 * Each table has its own row subclass, so TypedTable's indexer, its NewRow and enumeration all
 * return a distinct row type per table. Every table is found by the name its constructor passes to
 * the base, and the property getters look it up by that same name.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Forensic_Video_Report.MediaInfoLib
{
    /// <summary>
    /// The media information of one video in three tables (container, video stream, audio
    /// stream). Each row is one MediaInfo parameter: Key is its MediaInfo name, Name the label
    /// shown, Value what the file holds, and Set whether the row is shown. The Standard
    /// templates in the resources are this DataSet's XML with empty values; VideoItem fills it
    /// and the case file keeps it as XML.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    public class MediaInfoDataSet : DataSet
    {
        public MediaInfoDataSet()
        {
            DataSetName = "MediaInfoDataSet";
            Tables.Add(new GeneralMediaInfoDataTableDataTable());
            Tables.Add(new VideoMediaInfoDataTableDataTable());
            // These table names are also the XML element names, so ReadXml and WriteXml depend on
            // them. If a name changes, existing case files and the Standard templates no longer
            // load into these tables.
            Tables.Add(new AudioMediaInfoDataTableDataTable());
        }

        public GeneralMediaInfoDataTableDataTable GeneralMediaInfoDataTable
        {
            get { return (GeneralMediaInfoDataTableDataTable)Tables["GeneralMediaInfoDataTable"]; }
        }

        public VideoMediaInfoDataTableDataTable VideoMediaInfoDataTable
        {
            get { return (VideoMediaInfoDataTableDataTable)Tables["VideoMediaInfoDataTable"]; }
        }

        public AudioMediaInfoDataTableDataTable AudioMediaInfoDataTable
        {
            get { return (AudioMediaInfoDataTableDataTable)Tables["AudioMediaInfoDataTable"]; }
        }

        public class MediaInfoRow : DataRow
        {
            /// <summary>
            /// It is protected internal so the three subclasses can call it. Instances are created
            /// by reflection in TypedTable.NewRowFromBuilder.
            /// </summary>
            protected internal MediaInfoRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string Key
            {
                get { return (string)this["Key"]; }
                set { this["Key"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public string Value
            {
                get { return (string)this["Value"]; }
                set { this["Value"] = value; }
            }

            public bool Set
            {
                // Set is a bool column. A row whose Set was never assigned, or an XML row that
                // lacks Set, holds DBNull, and this cast then throws.
                get { return (bool)this["Set"]; }
                set { this["Set"] = value; }
            }
        }

        /// <summary>
        /// All columns are strings except Set, which is typed bool so that the "true" and "false"
        /// text in the XML is read as a bool.
        /// </summary>
        public abstract class MediaInfoTable<TRow> : TypedTable<TRow> where TRow : MediaInfoRow
        {
            protected MediaInfoTable(string TableName)
                : base(TableName, TextColumn("Key"), TextColumn("Name"), TextColumn("Value"), new DataColumn("Set", typeof(bool)))
            {
            }
        }

        /// <summary>
        /// This class and the other two empty row classes exist only to give each table its own
        /// TRow; all their behaviour lies in MediaInfoRow.
        /// </summary>
        public class GeneralMediaInfoDataTableRow : MediaInfoRow
        {
            internal GeneralMediaInfoDataTableRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public class VideoMediaInfoDataTableRow : MediaInfoRow
        {
            internal VideoMediaInfoDataTableRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public class AudioMediaInfoDataTableRow : MediaInfoRow
        {
            internal AudioMediaInfoDataTableRow(DataRowBuilder rb) : base(rb)
            {
            }
        }

        public class GeneralMediaInfoDataTableDataTable : MediaInfoTable<GeneralMediaInfoDataTableRow>
        {
            public GeneralMediaInfoDataTableDataTable() : base("GeneralMediaInfoDataTable")
            {
            }
        }

        public class VideoMediaInfoDataTableDataTable : MediaInfoTable<VideoMediaInfoDataTableRow>
        {
            public VideoMediaInfoDataTableDataTable() : base("VideoMediaInfoDataTable")
            {
            }
        }

        public class AudioMediaInfoDataTableDataTable : MediaInfoTable<AudioMediaInfoDataTableRow>
        {
            public AudioMediaInfoDataTableDataTable() : base("AudioMediaInfoDataTable")
            {
            }
        }
    }
}
