/*
 * A typed DataSet holding a single table of two string columns. The constructor adds the table,
 * and the property finds it again by its name.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Forensic_Video_Report.MediaInfoLib
{
    /// <summary>
    /// Label and text pairs, one per row, as the report lists case and file information.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    public class KeyValueDataSet : DataSet
    {
        public KeyValueDataSet()
        {
            DataSetName = "KeyValueDataSet";
            Tables.Add(new KeyValueTableDataTable());
        }

        public KeyValueTableDataTable KeyValueTable
        {
            // This name must match the one KeyValueTableDataTable passes to its base; if it does
            // not, the lookup yields null.
            get { return (KeyValueTableDataTable)Tables["KeyValueTable"]; }
        }

        public class KeyValueTableRow : DataRow
        {
            /// <summary>
            /// Rows are not built by callers: TypedTable.NewRowFromBuilder creates them by
            /// reflection, and it allows non-public constructors.
            /// </summary>
            internal KeyValueTableRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string Key
            {
                // A column never assigned holds DBNull, and casting that to string throws
                // InvalidCastException.
                get { return (string)this["Key"]; }
                set { this["Key"] = value; }
            }

            public string Value
            {
                get { return (string)this["Value"]; }
                set { this["Value"] = value; }
            }
        }

        public class KeyValueTableDataTable : TypedTable<KeyValueTableRow>
        {
            public KeyValueTableDataTable() : base("KeyValueTable", TextColumn("Key"), TextColumn("Value"))
            {
            }
        }
    }
}
