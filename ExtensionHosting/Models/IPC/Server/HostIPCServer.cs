using ExtensionHosting.Models.IPC.Interfaces;
using StreamJsonRpc;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.IPC.Server
{
    /// <summary>
    /// Serves the members of the interface T, as resolved from the container, to other processes
    /// over a named pipe (a Unix domain socket outside Windows) carrying StreamJsonRpc. Each
    /// connection gets its own JsonRpc, disposed when the caller leaves or the server terminates.
    /// Once terminated, the server does not start again.
    /// </summary>
    public class HostIPCServer<T> : IHostIPCServer where T : class
    {
        #region Constructor

        public HostIPCServer(IUnityContainer unityContainer, string endpoint)
        {
            UnityContainer = unityContainer;
            Endpoint = endpoint;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        #endregion Property Injection

        #region Private Properties

        private string Endpoint { get; }

        private CancellationTokenSource Termination { get; } = new CancellationTokenSource();

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Accepts callers until TerminateServer is called. A connection that fails while being
        /// accepted is logged and the next one awaited; any other failure is logged and ends serving.
        /// </summary>
        public async Task CreateServer()
        {
            var token = Termination.Token;
            while (!token.IsCancellationRequested)
            {
                NamedPipeServerStream pipe = null;
                try
                {
                    pipe = new NamedPipeServerStream(Endpoint, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    await pipe.WaitForConnectionAsync(token);
                    _ = ServeAsync(pipe, token);
                }
                catch (OperationCanceledException)
                {
                    pipe?.Dispose();
                }
                catch (IOException e)
                {
                    pipe?.Dispose();
                    ErrorLogService.LogException(nameof(HostIPCServer<T>), nameof(CreateServer), e);
                }
                catch (Exception e)
                {
                    pipe?.Dispose();
                    ErrorLogService.LogException(nameof(HostIPCServer<T>), nameof(CreateServer), e);
                    return;
                }
            }
        }

        /// <summary>
        /// Stops accepting callers and closes the open connections.
        /// </summary>
        public void TerminateServer()
        {
            try
            {
                Termination.Cancel();
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(HostIPCServer<T>), nameof(TerminateServer), e);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Serves one connection until the caller disconnects or the server terminates.
        /// </summary>
        private async Task ServeAsync(NamedPipeServerStream pipe, CancellationToken token)
        {
            try
            {
                using (pipe)
                using (var rpc = new JsonRpc(pipe))
                using (token.Register(rpc.Dispose))
                {
                    rpc.AddLocalRpcTarget<T>(UnityContainer.Resolve<T>(), null);
                    rpc.StartListening();
                    await rpc.Completion;
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(HostIPCServer<T>), nameof(ServeAsync), e);
            }
        }

        #endregion Private Methods
    }
}
