/*
 * Runs the launcher's IPC client and server against each other over real endpoints, with a fresh
 * LauncherContainer in each test. A HostIPCServer for ILauncherFunctions is started on a pool
 * thread and stopped in finally, while a ClientIPCCaller sends the calls. Results are read back
 * from the instance store and from the recording error log. The tests cover a call that reaches
 * LauncherFunctions, a call to an endpoint that nobody serves timing out to a default, and many
 * such timeouts running beside a served call without delaying it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExtensionHosting.Models.IPC.Client;
using ExtensionHosting.Models.IPC.Interfaces;
using ExtensionHosting.Models.IPC.Server;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Tests.Support;
using Xunit;

namespace WindowsWidgets.Tests.ExtensionHosting
{
    /// <summary>
    /// Calls over real named pipes (Unix sockets here) between ClientIPCCaller and HostIPCServer.
    /// Not beside other tests, whose waits would hold thread-pool threads that these calls time.
    /// </summary>
    [Collection(nameof(IpcTests))]
    [CollectionDefinition(nameof(IpcTests), DisableParallelization = true)]
    public class IpcTests
    {
        [Fact]
        public async Task WidgetNotifyShutdownDeletesItsRecordAndAMalformedIdIsLogged()
        {
            using var launcher = new LauncherContainer();
            // LauncherContainer puts a Guid into this endpoint name, so containers in other tests
            // never share a pipe with this one.
            var endpoint = launcher.Container.Resolve<ICommonConstants>().CommonHostEndpoint;
            var server = new HostIPCServer<ILauncherFunctions>(launcher.Container, endpoint);
            // CreateServer runs on a pool thread so the test can go on; its task is kept so
            // finally can wait for it to end.
            var serving = Task.Run(() => server.CreateServer());
            try
            {
                var instance = new ExtensionInstance { WidgetCatalogId = "widget", SkinCatalogId = "skin" };
                launcher.Instances.AddInstance(instance);
                // The record must exist before the call, so the null check after the call shows
                // that the call removed it.
                Assert.NotNull(launcher.Instances.FindInstance(instance.Id));
                var caller = new ClientIPCCaller<ILauncherFunctions>(launcher.Container);

                // The last argument is the limit in milliseconds, as the timing test shows; the id
                // crosses the pipe as a string.
                await caller.ExecuteAsync(x => x.NotifyShutdown(instance.Id.ToString()), endpoint, 5000);
                Assert.Null(launcher.Instances.FindInstance(instance.Id));

                await caller.ExecuteAsync(x => x.NotifyShutdown("not-a-guid"), endpoint, 5000);
                // RecordingErrorLog formats each entry as sender, action and exception type name,
                // so the whole log must be this single FormatException entry from the malformed
                // id.
                Assert.Equal(new[] { "LauncherFunctions NotifyShutdown FormatException" }, launcher.ErrorLog.Entries);
            }
            finally
            {
                // Terminating first lets serving finish; WaitAsync throws if it is still running
                // after five seconds, which fails the test.
                server.TerminateServer();
                await serving.WaitAsync(TimeSpan.FromSeconds(5));
            }
        }

        [Fact]
        public async Task CallToAnEndpointNobodyServesGivesDefaultAtItsLimitAndIsLogged()
        {
            using var launcher = new LauncherContainer();
            var caller = new ClientIPCCaller<IWidgetFunctions>(launcher.Container);
            var watch = Stopwatch.StartNew();

            // A fresh Guid in the name makes sure that no server listens there; the limit is 500
            // ms.
            var data = await caller.ExecuteAsync(x => x.GetSaveableData(), "nobody-" + Guid.NewGuid().ToString("N"), 500);

            // The timeout does not throw: the caller returns null, the default for the string
            // result.
            Assert.Null(data);
            // The call must have waited close to its 500 ms limit, but not far past it.
            Assert.InRange(watch.ElapsedMilliseconds, 400, 3000);
            Assert.Single(launcher.ErrorLog.Entries, e => e.StartsWith("ClientIPCCaller"));
        }

        [Fact]
        public async Task CallsToEndpointsNobodyServesDoNotHoldUpACallToAServedOne()
        {
            using var launcher = new LauncherContainer();
            var caller = new ClientIPCCaller<IWidgetFunctions>(launcher.Container);
            var served = "served-" + Guid.NewGuid().ToString("N");
            // The served widget answers GetSaveableData with this JSON text.
            launcher.ServeWidget(served, "{\"Note\":\"served\"}");
            // The first call pays for loading and compiling, outside the timed one.
            await caller.ExecuteAsync(x => x.GetSaveableData(), served, 5000);

            // More calls than the thread pool has threads, started together as the UI thread starts them.
            var unserved = Enumerable.Range(0, ThreadPool.ThreadCount + Environment.ProcessorCount * 2 + 2)
                .Select(i => caller.ExecuteAsync(x => x.GetSaveableData(), "nobody-" + Guid.NewGuid().ToString("N"), 5000))
                .ToArray();
            // This call has a 1000 ms limit while each unserved call waits up to 5000 ms, so it
            // only succeeds if those waits leave it a thread in time.
            var data = await caller.ExecuteAsync(x => x.GetSaveableData(), served, 1000);

            // The caller gives up at the limit: the value came within it.
            Assert.Equal("{\"Note\":\"served\"}", data);
            // All unserved calls are finished and have logged before the log is checked.
            await Task.WhenAll(unserved);
            // No entry may mention the served endpoint.
            Assert.DoesNotContain(launcher.ErrorLog.Entries, e => e.Contains(served));
        }
    }
}
