/*
 * A WCF service puts a client's string into EWFNotify.Instance.Message and returns true.
 */
using System;
using System.Linq;
using System.ServiceModel;
using EWF.NetNamedPipeBinding;
using EWF.NetNamedPipeBinding.Interfaces;
using libavewfsave;

namespace EWF.NetNamedPipeBinding
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class EWFService : IEWFService
    {
        public bool Message(string name)
        {
            EWFNotify.Instance.Message = name;
            return true;
        }
    }
}
