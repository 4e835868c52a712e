using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ExtensionHosting.Models.IPC.Interfaces
{
    /// <summary>
    /// Calls a member of T that another process serves on a named endpoint. A call that fails or
    /// passes its time limit is logged and gives the default value.
    /// </summary>
    public interface IClientIPCCaller<T>
    {
        Task ExecuteAsync(Expression<Action<T>> expression, string endpoint, int timeout);

        Task<TResult> ExecuteAsync<TResult>(Expression<Func<T, TResult>> expression, string endpoint, int timeout);
    }
}
