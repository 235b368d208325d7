using System;
using System.Data;
using System.Reflection;

namespace Forensic_Video_Report.MediaInfoLib
{
    /// <summary>
    /// Base of the typed tables of MediaInfoDataSet and KeyValueDataSet: the rows it makes are of
    /// type TRow, and enumerating the table gives them typed.
    /// </summary>
    public abstract class TypedTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        protected TypedTable(string TableName, params DataColumn[] Columns)
        {
            this.TableName = TableName;
            this.Columns.AddRange(Columns);
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        public new TRow NewRow()
        {
            return (TRow)base.NewRow();
        }

        protected override DataTable CreateInstance()
        {
            return (DataTable)Activator.CreateInstance(GetType());
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return (DataRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);
        }

        protected static DataColumn TextColumn(string Name)
        {
            return new DataColumn(Name, typeof(string));
        }
    }
}
