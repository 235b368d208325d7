/*
 * A WCF service receives a video id, a position and a DataTable from a named-pipe client. It
 * stores all three on the shared EWFPlayNotify.Instance and returns true.
 */
using System;
using System.Linq;
using System.ServiceModel;
using EWF.NetNamedPipeBinding;
using EWF.NetNamedPipeBinding.Interfaces;
using System.Data;
using libavewfsave;

namespace EWF.NetNamedPipeBinding
{
    /// <summary>
    /// Single mode makes WCF serve every call with one object; the class holds no fields, so all
    /// state lives on the notify instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EWFPlayService : IEWFPlayService
    {
        #region IEWFPlayService
        public bool ManualDataTable(int VideoID, int PositionID, DataTable dt)
        {
            EWFPlayNotify.Instance.FileID= VideoID;
            EWFPlayNotify.Instance.POSITION = PositionID;
            EWFPlayNotify.Instance.ManualDataTable = dt;
            return true;
        }
        #endregion
    }
}
