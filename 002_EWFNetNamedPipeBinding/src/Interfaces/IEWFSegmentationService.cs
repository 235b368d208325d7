using System;
using System.ServiceModel;
using libavewfsave;

namespace EWF.NetNamedPipeBinding.Interfaces
{
    /// <summary>
    /// This namespace identifies the contract in WCF messages; the client must use the same one.
    /// </summary>
    [ServiceContract(Namespace = "http://NetNamedPipeBindingHostSegmenter")]
    public interface IEWFSegmentationService 
    {
        [OperationContract]
        bool LibavewfsaveData(int VideoID, int Position, bool T3P, bool IsProgress, libaveventhandler Libavewfsave, int Progress);
    }
}
