/*
 * Starts the app as a single instance. If another process with the same name is running, it asks
 * that process over IPC to show its main window and then shuts down. Otherwise it fills a Unity
 * container with constants taken from the package identity and with singleton services. It then
 * starts the IPC host server, sets up the hosted XAML framework, and starts add-on loading and a
 * repeating timer. When loading finishes, saved state is loaded, each timer tick saves, and the
 * main window is shown or hidden depending on whether this is the first run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ExtensionHosting.Models.IPC.Client;
using ExtensionHosting.Models.IPC.Interfaces;
using ExtensionHosting.Models.IPC.Server;
using Unity;
using Windows.ApplicationModel;
using Windows.Storage;
using WindowsWidgets.Standard.Common.Models.Services;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Core.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Maps.Interfaces;
using WindowsWidgets.WPF.Core.Views;

namespace WindowsWidgets.WPF.Core
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set in OnStartup and read by both event handlers and OnExit; in a second instance
        /// CheckIfAlreadyRunning fills it with a small container that holds only what the IPC call
        /// needs.
        /// </summary>
        private IUnityContainer UnityContainer;

        private CancellationTokenSource HostServerSource = new CancellationTokenSource();

        /// <summary>
        /// Kept for the life of the app: the UWP XAML framework that add-on logos are made with.
        /// </summary>
        private global::Windows.UI.Xaml.Hosting.WindowsXamlManager XamlManager;

        protected override async void OnStartup(StartupEventArgs e)
        {
            // A second instance returns here before any registration, so OnExit finds no
            // IHostIPCServer in its container and skips terminating a server.
            if (await CheckIfAlreadyRunning())
            {
                return;
            }

            // The package identity supplies the version string and family name used in both
            // constant sets below.
            Package package = Package.Current;
            PackageId packageId = package.Id;
            PackageVersion version = packageId.Version;

            UnityContainer = new UnityContainer();
            UnityContainer.RegisterInstance<App>(this);

            string assemblyLocation = Assembly.GetExecutingAssembly().Location;
            UnityContainer.RegisterInstance<IEnvironmentConstants>(new Models.Repository.EnvironmentConstants(UnityContainer)
            {
                ShadowCopyPath = Path.Combine(ApplicationData.Current.LocalCacheFolder.Path, "ShadowPlugins"),
                InternalExtensionPath = Path.Combine(assemblyLocation.Substring(0, assemblyLocation.LastIndexOf("\\")) + "\\", "Assets", "OutputDirectory", "Extensions"),
                AddOnContractName = "CSS.WidgetLauncher.Extension",
                PackageVersion = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build),
                PackageFamilyName = packageId.FamilyName
            });

            CommonConstants commonConstants = new CommonConstants();
            // The beta flag is true only when the running package's family name equals this fixed
            // name.
            commonConstants.IsBetaRelease = packageId.FamilyName == "48405QuabeZa.WidgetLauncherBeta_agy8jafheqhng";
            commonConstants.LogDisplayName = package.DisplayName;
            commonConstants.ExtensionVersion = "1.0.0";
            // The host server registered below listens on this endpoint name.
            // CheckIfAlreadyRunning calls the same literal, so both must change together.
            commonConstants.CommonHostEndpoint = "IWidgetHostFunctionsEndpoint";
            // The running package's own family name is always added, so it counts as trusted even
            // when it matches neither fixed entry.
            commonConstants.TrustedPackageFamilyNames = new string[]
            {
                "48405QuabeZa.ProWidgetsforWidgetsLauncher_agy8jafheqhng",
                "48405QuabeZa.WidgetLauncherBeta_agy8jafheqhng",
                packageId.FamilyName
            };
            commonConstants.SupportedNetVersions = new string[] { "netcoreapp3.0" };
            UnityContainer.RegisterInstance<ICommonConstants>(commonConstants);

            // As singletons, every later Resolve returns the same instance. The event handlers
            // rely on this when they resolve services again on each event.
            UnityContainer.RegisterSingleton<IMapping, WindowsWidgets.Standard.Repository.Maps.Mapping>();
            UnityContainer.RegisterSingleton<IApplicationService, Models.Services.ApplicationService>();
            UnityContainer.RegisterSingleton<IApplicationSettings, Models.Services.ApplicationSettings>();
            UnityContainer.RegisterSingleton<IDialogService, Models.Services.DialogService>();
            UnityContainer.RegisterSingleton<IWindowService, Models.Services.WindowService>();
            UnityContainer.RegisterSingleton<IFileService, ExtensionHosting.Models.Services.FileService>();
            UnityContainer.RegisterSingleton<ITimerService, ExtensionHosting.Models.Services.TimerService>();
            UnityContainer.RegisterSingleton<ILoadingAnimationService, ExtensionHosting.Models.Services.LoadingAnimationService>();
            UnityContainer.RegisterSingleton<ISaveRepository, WindowsWidgets.Standard.Core.Models.Repository.Core.SaveRepository>();
            UnityContainer.RegisterSingleton<IDataRepository, WindowsWidgets.Standard.Core.Models.Repository.Core.DataRepository>();
            UnityContainer.RegisterSingleton<IStoreService, Models.Services.StoreService>();
            UnityContainer.RegisterSingleton<IExtensionController, Models.Extension.ExtensionController>();
            UnityContainer.RegisterSingleton<IExtensionRepository, Models.Repository.ExtensionRepository>();
            UnityContainer.RegisterSingleton<IAddOnRepository, Models.Repository.AddOnRepository>();
            UnityContainer.RegisterSingleton<IAppAddOnManager, Models.Extension.AppAddOnManager>();
            UnityContainer.RegisterSingleton<IInternalExtensionService, Models.Services.InternalExtensionService>();
            UnityContainer.RegisterSingleton<IMigrationService, Models.Services.MigrationService>();
            UnityContainer.RegisterSingleton<ISaveService, Models.Services.SaveService>();
            UnityContainer.RegisterSingleton<INotificationService, Models.Services.NotificationService>();
            UnityContainer.RegisterSingleton<IErrorLogService, ExtensionHosting.Models.Services.ErrorLogService>();
            UnityContainer.RegisterSingleton<ILauncherFunctions, Models.IPC.LauncherFunctions>();
            UnityContainer.RegisterSingleton<IClientIPCCaller<IWidgetFunctions>, ClientIPCCaller<IWidgetFunctions>>();

            // The server gets the container so it can reach ILauncherFunctions, and it reads its
            // endpoint from the constants registered above, so those registrations must come
            // first.
            UnityContainer.RegisterInstance<IHostIPCServer>(new HostIPCServer<ILauncherFunctions>(UnityContainer, UnityContainer.Resolve<ICommonConstants>().CommonHostEndpoint));
            // The path returned by CreateFileIfNotExists becomes the connection string, for
            // example "Data Source=<LocalFolder>\Data\WidgetData.db". This needs IFileService,
            // which is registered above.
            UnityContainer.RegisterInstance<IWidgetRepository>(new WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.WidgetRepository(UnityContainer,
                string.Format("Data Source={0}", UnityContainer.Resolve<IFileService>().CreateFileIfNotExists(Path.Combine(ApplicationData.Current.LocalFolder.Path, "Data", "WidgetData.db")))));

            // Server creation runs on a thread-pool task that is not awaited, so startup goes on
            // while the server comes up.
            Task.Run(async () =>
            {
                await UnityContainer.Resolve<IHostIPCServer>().CreateServer();
            });

            // The manager is created for the UI thread running OnStartup and is held in a field
            // for the app's lifetime.
            XamlManager = global::Windows.UI.Xaml.Hosting.WindowsXamlManager.InitializeForCurrentThread();

            // Loading is started with the UI dispatcher and is not awaited here. The follow-up
            // steps run in App_OnAddOnLoadComplete when the manager raises its completion event.
            UnityContainer.Resolve<IAppAddOnManager>().InitializeAndEquipAddOnsAsync(Current.Dispatcher);
            UnityContainer.Resolve<IAppAddOnManager>().OnAddOnLoadComplete += App_OnAddOnLoadComplete;

            // Each tick raises OnTimerIntervalTrigger, which runs a save followed by the review
            // check.
            UnityContainer.Resolve<ITimerService>().InitializeTimer(300);
            UnityContainer.Resolve<ITimerService>().OnTimerIntervalTrigger += App_OnTimerIntervalTrigger;

            // The window is registered as an instance so every Resolve gets the same window. Its
            // Closing handler hides it instead of closing it, so it can be shown again. Unity
            // builds MainViewModel from its constructor.
            UnityContainer.RegisterInstance<MainWindow>(new MainWindow()
            {
                DataContext = UnityContainer.Resolve<MainViewModel>()
            });

            // On the first run the window is shown and the flag is cleared; on later starts the
            // window begins hidden.
            if (UnityContainer.Resolve<IApplicationSettings>().IsFirstRun)
            {
                UnityContainer.Resolve<IApplicationService>().ShowMainWindow();
                UnityContainer.Resolve<IApplicationSettings>().IsFirstRun = false;
            }
            else
            {
                UnityContainer.Resolve<IApplicationService>().HideMainWindow(true);
            }
        }

        /// <summary>
        /// The database is seeded before saved state is loaded, so loading has tables to read, and
        /// widgets of the earlier version are brought in before they load. Store add-ons and the
        /// change log follow after that.
        /// </summary>
        private async void App_OnAddOnLoadComplete()
        {
            UnityContainer.Resolve<IWidgetRepository>().SeedDb();
            UnityContainer.Resolve<IMigrationService>().TryMigrate(false);
            UnityContainer.Resolve<ISaveService>().ExecuteLoad();
            await UnityContainer.Resolve<IStoreService>().LoadAddOns();
            await UnityContainer.Resolve<INotificationService>().CheckSeenChangeLog();
        }

        private async void App_OnTimerIntervalTrigger()
        {
            await UnityContainer.Resolve<ISaveService>().ExecuteSave();
            await UnityContainer.Resolve<INotificationService>().CheckReview();
        }

        /// <summary>
        /// The server is terminated only when this container registered one, which a second
        /// instance's container never does.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            if (UnityContainer.IsRegistered<IHostIPCServer>())
            {
                UnityContainer.Resolve<IHostIPCServer>().TerminateServer();
            }
        }

        /// <summary>
        /// Returns true when another process with the same name exists. In that case it asks each
        /// other process to show its main window through the shared endpoint and then shuts this
        /// app down. For example, with two matching processes the loop skips its own id and calls
        /// the other one once.
        /// </summary>
        private async Task<bool> CheckIfAlreadyRunning()
        {
            Process currentProcess = Process.GetCurrentProcess();
            if (Process.GetProcessesByName(currentProcess.ProcessName).Length > 1)
            {
                foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
                {
                    if (process.Id != currentProcess.Id)
                    {
                        UnityContainer = new UnityContainer();
                        UnityContainer.RegisterSingleton<IErrorLogService, Models.Services.FakeErrorLogService>();
                        UnityContainer.RegisterSingleton<IClientIPCCaller<ILauncherFunctions>, ClientIPCCaller<ILauncherFunctions>>();
                        IClientIPCCaller<ILauncherFunctions> launcherCaller = UnityContainer.Resolve<IClientIPCCaller<ILauncherFunctions>>();
                        await launcherCaller.ExecuteAsync(x => x.ShowMainWindow(), "IWidgetHostFunctionsEndpoint", 2000);
                    }
                }

                // Returning true makes OnStartup stop before any services are registered.
                Current.Shutdown();
                return true;
            }

            // Only this process has the name, so startup continues normally.
            return false;
        }
    }
}
