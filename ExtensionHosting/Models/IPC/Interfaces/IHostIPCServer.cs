using System.Threading.Tasks;

namespace ExtensionHosting.Models.IPC.Interfaces
{
    /// <summary>
    /// Serves functions to other processes until it is terminated.
    /// </summary>
    public interface IHostIPCServer
    {
        /// <summary>
        /// Accepts callers until TerminateServer is called.
        /// </summary>
        Task CreateServer();

        void TerminateServer();
    }
}
