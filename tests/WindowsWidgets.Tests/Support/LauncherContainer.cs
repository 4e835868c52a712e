/*
 * Builds the launcher's dependency graph in a Unity container over a per-instance temporary
 * folder, SQLite data file and host endpoint, and seeds the database before any test uses it.
 * Tests reach the instance and setting queries through it, add add-ons, serve widgets over IPC,
 * poll for the effects of calls they do not await, and read every logged error from
 * RecordingErrorLog. Dispose stops the servers it started, disposes the container, clears SQLite's
 * connection pools and deletes the folder. TestAddOn, TestWidget and RecordingErrorLog are the
 * add-on, widget and error-log types it supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ExtensionHosting.Models.IPC.Client;
using ExtensionHosting.Models.IPC.Interfaces;
using ExtensionHosting.Models.IPC.Server;
using ExtensionHosting.Models.Services;
using Unity;
using Windows.ApplicationModel.AppExtensions;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Core.Models.Services.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Standard.Repository.Maps;
using WindowsWidgets.Standard.Repository.Maps.Interfaces;
using WindowsWidgets.WPF.Core.Models.Extension;
using WindowsWidgets.WPF.Core.Models.IPC;
using WindowsWidgets.WPF.Core.Models.Repository;
using WindowsWidgets.WPF.Core.Models.Services;
using Xunit;

namespace WindowsWidgets.Tests.Support
{
    /// <summary>
    /// The container joined as App.OnStartup joins it, less what needs WPF or WinRT, on a data
    /// file in a temporary folder. The error log records what it is given.
    /// </summary>
    public sealed class LauncherContainer : IDisposable
    {
        /// <summary>
        /// Holds the servers that ServeWidget starts, so that Dispose can terminate them.
        /// </summary>
        private readonly List<IHostIPCServer> servers = new List<IHostIPCServer>();

        public LauncherContainer()
        {
            // A Guid in the folder name keeps the data and shadow copies of concurrent tests
            // apart.
            Folder = Path.Combine(Path.GetTempPath(), "widgets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Container = new UnityContainer();
            // ShadowCopyPath lies inside the folder, so it is deleted with it; ChangeLogTests
            // expects PackageVersion 3.4.0 as the seen version after the change log closes.
            Container.RegisterInstance<IEnvironmentConstants>(new EnvironmentConstants(Container)
            {
                ShadowCopyPath = Path.Combine(Folder, "ShadowPlugins"),
                PackageVersion = "3.4.0",
                PackageFamilyName = "WindowsWidgets_test"
            });
            // ExtensionVersion 1.0.0 is the host version that LaunchValidationTests checks widget
            // versions against; the Guid endpoint keeps each container's launcher server separate.
            Container.RegisterInstance<ICommonConstants>(new CommonConstants
            {
                LogDisplayName = "WindowsWidgetsTests",
                ExtensionVersion = "1.0.0",
                CommonHostEndpoint = "host-" + Guid.NewGuid().ToString("N"),
                SupportedNetVersions = new string[] { "netcoreapp3.0" }
            });
            // The ErrorLog property's initializer has already run before this constructor body, so
            // the registered instance is not null and every resolved service logs into the Entries
            // that tests read.
            Container.RegisterInstance<IErrorLogService>(ErrorLog);
            Container.RegisterSingleton<IMapping, Mapping>();
            Container.RegisterSingleton<IApplicationSettings, ApplicationSettings>();
            Container.RegisterSingleton<IDialogService, DialogService>();
            Container.RegisterSingleton<IFileService, FileService>();
            Container.RegisterSingleton<IExtensionController, ExtensionController>();
            Container.RegisterSingleton<IExtensionRepository, ExtensionRepository>();
            Container.RegisterSingleton<IAddOnRepository, AddOnRepository>();
            Container.RegisterSingleton<ISaveService, SaveService>();
            Container.RegisterSingleton<INotificationService, NotificationService>();
            Container.RegisterSingleton<ILauncherFunctions, LauncherFunctions>();
            Container.RegisterSingleton<IClientIPCCaller<IWidgetFunctions>, ClientIPCCaller<IWidgetFunctions>>();
            // Registered as a ready-made instance whose connection string points at WidgetData.db
            // in the temporary folder.
            Container.RegisterInstance<IWidgetRepository>(new WidgetRepository(Container, string.Format("Data Source={0}", Path.Combine(Folder, "WidgetData.db"))));
            // Seeding here means each test starts with the default settings already in place.
            Container.Resolve<IWidgetRepository>().SeedDb();
        }

        public IUnityContainer Container { get; }

        public string Folder { get; }

        public RecordingErrorLog ErrorLog { get; } = new RecordingErrorLog();

        /// <summary>
        /// Each access resolves the repository singleton again and asks it for the query.
        /// </summary>
        public IExtensionInstanceQuery Instances => Container.Resolve<IWidgetRepository>().GetQuery<IExtensionInstanceQuery>();

        public IKeyValueSettingQuery Settings => Container.Resolve<IWidgetRepository>().GetQuery<IKeyValueSettingQuery>();

        /// <summary>
        /// Puts an add-on with these catalog entries into the AddOnRepository.
        /// </summary>
        public TestAddOn AddAddOn(string netCoreExtensionFolder, params ICoreExtensionCatalog[] extensions)
        {
            // The extensions are copied into a new list owned by the add-on.
            var addOn = new TestAddOn { NetCoreExtensionFolder = netCoreExtensionFolder, Extensions = new List<ICoreExtensionCatalog>(extensions) };
            // The repository is a singleton, so every later resolution sees this add-on.
            Container.Resolve<IAddOnRepository>().AddOns.Add(addOn);
            return addOn;
        }

        /// <summary>
        /// Serves IWidgetFunctions on the endpoint, as a widget process does on its instance id.
        /// </summary>
        public TestWidget ServeWidget(string endpoint, string saveableData = "")
        {
            var widget = new TestWidget { SaveableData = saveableData };
            // A child container keeps the IWidgetFunctions registration out of the parent, so
            // several widgets can be served from one launcher, each answering with its own object.
            var widgetContainer = Container.CreateChildContainer();
            widgetContainer.RegisterInstance<IWidgetFunctions>(widget);
            var server = new HostIPCServer<IWidgetFunctions>(widgetContainer, endpoint);
            servers.Add(server);
            // The serving task is discarded; Dispose stops the server through the servers list.
            _ = server.CreateServer();
            return widget;
        }

        /// <summary>
        /// Waits up to five seconds for what a call that is not awaited does.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times with 50 ms sleeps, which is five seconds in all; the
            // assertion evaluates the condition again, so a change during the last sleep still
            // counts.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Servers are stopped before the container they resolve from is disposed.
            servers.ForEach(server => server.TerminateServer());
            Container.Dispose();
            // Pooled connections can keep the data file open; clearing them lets the folder be
            // deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            // An IOException during deletion is ignored, so a file still in use does not fail the
            // test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// An installed add-on as the AddOnRepository holds it, without its Windows package.
    /// </summary>
    public class TestAddOn : IAddOn
    {
        public AppExtension AppExtension => null;

        public string NetCoreExtensionFolder { get; set; }

        public List<ICoreExtensionCatalog> Extensions { get; set; }

        public void MarkAsLoaded()
        {
        }

        public void Unload()
        {
        }
    }

    /// <summary>
    /// A widget process's IWidgetFunctions that records the calls it gets.
    /// </summary>
    public class TestWidget : IWidgetFunctions
    {
        public string SaveableData { get; set; }

        /// <summary>
        /// A ConcurrentQueue, because calls arrive through the server while the test polls from its
        /// own thread.
        /// </summary>
        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

        public void ApplySkin(string skinFile, string skinData) => Calls.Enqueue($"ApplySkin {skinFile} {skinData}");

        public void SetWindowPosition(int left, int top) => Calls.Enqueue($"SetWindowPosition {left} {top}");

        /// <summary>
        /// A bool is formatted as True or False, so SettingsTests waits for "SetWindowTopMost
        /// True".
        /// </summary>
        public void SetWindowTopMost(bool topMost) => Calls.Enqueue($"SetWindowTopMost {topMost}");

        public void SetWindowForeground() => Calls.Enqueue("SetWindowForeground");

        public string GetSaveableData() => SaveableData;

        public void Exit() => Calls.Enqueue("Exit");
    }

    /// <summary>
    /// Keeps one entry per call: sender, action and exception type name, or title and message; the
    /// lock guards Entries against concurrent logging.
    /// </summary>
    public class RecordingErrorLog : IErrorLogService
    {
        public List<string> Entries { get; } = new List<string>();

        public void LogException(string SenderName, string Action, Exception exception, bool isExternal = false)
        {
            lock (Entries) Entries.Add($"{SenderName} {Action} {exception.GetType().Name}");
        }

        public void LogExceptionWithDialog(string title, string area, string message, Exception exc, bool isExternal = false)
        {
            // No dialog is shown: the title and area are recorded as sender and action, and the
            // message is dropped.
            LogException(title, area, exc, isExternal);
        }

        public void LogMessage(string title, string message, bool isExternal = false)
        {
            lock (Entries) Entries.Add($"{title} {message}");
        }
    }
}
