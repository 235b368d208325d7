using System;
using System.Data;

namespace EWF.NetNamedPipeBinding
{
    /// <summary>
    /// Hands what EWFPlayService receives to the host. The service sets FileID and POSITION first;
    /// setting ManualDataTable last raises ManualDataTableChanged with this instance as the sender.
    /// </summary>
    public class EWFPlayNotify
    {
        private static readonly EWFPlayNotify _Instance = new EWFPlayNotify();
        public static EWFPlayNotify Instance { get { return _Instance; } }

        public event EventHandler ManualDataTableChanged;

        public int FileID { get; set; }
        public int POSITION { get; set; }

        private DataTable _ManualDataTable;
        public DataTable ManualDataTable
        {
            get { return _ManualDataTable; }
            set
            {
                _ManualDataTable = value;
                EventHandler handler = ManualDataTableChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
        }
    }
}
