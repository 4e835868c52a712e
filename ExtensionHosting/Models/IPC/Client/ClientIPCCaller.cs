using ExtensionHosting.Models.IPC.Interfaces;
using StreamJsonRpc;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.IPC.Client
{
    /// <summary>
    /// Calls a member of T served by another process on a named pipe, as a StreamJsonRpc request.
    /// The call is written as a lambda (x => x.Member(arguments)); its arguments are evaluated here
    /// and the member is invoked by name. Connecting and the call share one time limit; a failure or
    /// a timeout is logged and gives the default value, never an exception.
    /// </summary>
    public class ClientIPCCaller<T> : IClientIPCCaller<T>
    {
        #region Constructor

        public ClientIPCCaller(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        #endregion Property Injection

        #region Public Methods

        /// <summary>
        /// Calls a member that returns nothing; waits for the other side to finish it.
        /// </summary>
        public async Task ExecuteAsync(Expression<Action<T>> expression, string endpoint, int timeout)
        {
            await CallAsync<object>(expression, endpoint, timeout, false);
        }

        /// <summary>
        /// Calls a member and gives its result, or default when the call fails or times out.
        /// </summary>
        public async Task<TResult> ExecuteAsync<TResult>(Expression<Func<T, TResult>> expression, string endpoint, int timeout)
        {
            return await CallAsync<TResult>(expression, endpoint, timeout, true);
        }

        #endregion Public Methods

        #region Private Methods

        private async Task<TResult> CallAsync<TResult>(LambdaExpression expression, string endpoint, int timeout, bool hasResult)
        {
            try
            {
                var methodCall = expression.Body as MethodCallExpression
                    ?? throw new ArgumentException("The expression must be a method call on the served type.", nameof(expression));
                var arguments = methodCall.Arguments
                    .Select(argument => Expression.Lambda(argument).Compile().DynamicInvoke())
                    .ToArray();

                using (var cancellation = new CancellationTokenSource(timeout))
                using (var pipe = new NamedPipeClientStream(".", endpoint, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    // Connecting blocks a thread until the other side serves or the limit passes: a
                    // thread of its own keeps calls to absent widgets from using up the thread pool.
                    await Task.Factory.StartNew(() => pipe.Connect(timeout), TaskCreationOptions.LongRunning);
                    using (var rpc = JsonRpc.Attach(pipe))
                    {
                        // WaitAsync ends the wait at the limit even when the other side never answers.
                        if (hasResult)
                        {
                            return await rpc.InvokeWithCancellationAsync<TResult>(methodCall.Method.Name, arguments, cancellation.Token)
                                .WaitAsync(cancellation.Token);
                        }

                        await rpc.InvokeWithCancellationAsync(methodCall.Method.Name, arguments, cancellation.Token)
                            .WaitAsync(cancellation.Token);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(ClientIPCCaller<T>), $"ExecuteAsync {typeof(T).Name} on {endpoint}", e);
            }

            return default;
        }

        #endregion Private Methods
    }
}
