using System.Collections.Generic;
using System.ServiceModel;

namespace IPCInterface
{
    /// <summary>
    /// What the running Interact app serves on its named pipe.
    /// </summary>
    [ServiceContract]
    public interface SyncMessenger
    {
        [OperationContract]
        void PerformParameterizedAction(Dictionary<string, string> parameters);
    }
}
