using System;

namespace EWF.NetNamedPipeBinding
{
    /// <summary>
    /// Hands what EWFService receives to the host. Setting Message raises MessageChanged with this
    /// instance as the sender.
    /// </summary>
    public class EWFNotify
    {
        private static readonly EWFNotify _Instance = new EWFNotify();
        public static EWFNotify Instance { get { return _Instance; } }

        public event EventHandler MessageChanged;

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                EventHandler handler = MessageChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
        }
    }
}
