/*
 * The contract for sending one text message over the named pipe.
 */
using System.ServiceModel;

namespace EWF.NetNamedPipeBinding.Interfaces
{
    [ServiceContract(Namespace = "http://NetNamedPipeBindingHost")]
    public interface IEWFService 
    {
        [OperationContract]
        bool Message(string name);
    }
}
