/*
 * The contract for sending a video id, a position and a DataTable to the play service.
 */
using System.ServiceModel;
using System.Data;

namespace EWF.NetNamedPipeBinding.Interfaces
{
    [ServiceContract(Namespace = "http://NetNamedPipeBindingHostPlay")]
    public interface IEWFPlayService
    {
        [OperationContract]
        bool ManualDataTable(int VideoId, int PositionID, DataTable dt);
    }
}
