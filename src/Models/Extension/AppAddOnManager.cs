/*
 * Mirrors the app extensions found under a contract name into per-package shadow-copy folders and
 * the add-on repository, and keeps both in step with package changes reported by the Windows
 * AppExtensionCatalog. InitializeAndEquipAddOnsAsync must run first with the UI Dispatcher: it
 * opens the catalog, hooks its events, wipes old shadow copies, processes every extension found
 * and then raises OnAddOnLoadComplete. ProcessAddOn is the shared step: it checks the package,
 * builds its logo and passes the public folder path, a shadow-copy path and the logo to a callback
 * that copies files and inserts a repository entry. Each catalog handler queues its work on the
 * stored dispatcher and ends by broadcasting "LoadAddOns()" through the Messenger. RemoveAddOn and
 * every handler depend on the fields set during initialization.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Threading;
using Windows.ApplicationModel.AppExtensions;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Extension
{
    /// <summary>
    /// Initializes all add on necessities
    /// </summary>
    public class AppAddOnManager : IAppAddOnManager
    {
        private IUnityContainer UnityContainer { get; set; }
        /// <summary>
        /// These service properties resolve from the container on every access rather than caching
        /// an instance, so each use gets whatever the container registration returns at that
        /// moment.
        /// </summary>
        private IFileService FileService => UnityContainer.Resolve<IFileService>();
        private ISaveService SaveService => UnityContainer.Resolve<ISaveService>();
        private IAddOnRepository AddOnRepository => UnityContainer.Resolve<IAddOnRepository>();
        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();
        private IEnvironmentConstants EnvironmentConstants => UnityContainer.Resolve<IEnvironmentConstants>();
        public string ShadowCopyPath { get; set; }
        public string AddOnContractName { get; set; }

        private AppExtensionCatalog appCatalog;
        private Dispatcher dispatcher;
        public event Action OnAddOnLoadComplete;

        public AppAddOnManager(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
            // ShadowCopyPath and AddOnContractName are read once here, so later changes to the
            // environment constants do not reach this instance.
            ShadowCopyPath = UnityContainer.Resolve<IEnvironmentConstants>().ShadowCopyPath;
            AddOnContractName = UnityContainer.Resolve<IEnvironmentConstants>().AddOnContractName;
        }

        /// <summary>
        /// Being async void, callers cannot await this method; completion is signalled only through
        /// OnAddOnLoadComplete, and exceptions raised before the try block are not caught here.
        /// </summary>
        public async void InitializeAndEquipAddOnsAsync(object _dispatcher)
        {
            // If the argument is not a Dispatcher, the field is null; the InvokeAsync call below
            // then throws inside the try and is logged, and every later handler fails the same
            // way.
            dispatcher = _dispatcher as Dispatcher;
            appCatalog = AppExtensionCatalog.Open(AddOnContractName);
            // Handlers are attached before FindAllAsync, so package changes made while the initial
            // enumeration is running are still delivered.
            appCatalog.PackageInstalled += Catalog_PackageInstalled;
            appCatalog.PackageUpdated += Catalog_PackageUpdated;
            appCatalog.PackageUninstalling += Catalog_PackageUninstalling;
            appCatalog.PackageUpdating += Catalog_PackageUpdating;
            appCatalog.PackageStatusChanged += Catalog_PackageStatusChanged;

            var extensions = await appCatalog.FindAllAsync();

            //After figuring out all add on paths in WidgetExtensions folder, clean up any unnecessary remnants
            var allExtensionShadowCopyPaths = new List<string>();
            try
            {
                // Cleanup and processing run on the UI dispatcher because BitmapImage logos must
                // be created on that thread; the lambda's own task is awaited too, so exceptions
                // thrown inside it are caught by this try.
                await await dispatcher.InvokeAsync(async () =>
                {
                    //Clean up shadow copy extensions
                    foreach (var folder in FileService.GetSubFolders(ShadowCopyPath))
                    {
                        // Every shadow-copy subfolder is cleared before re-copying, so
                        // CopyIfNotExists below always copies into an emptied location during
                        // startup.
                        FileService.TryCleanupFiles(Path.Combine(ShadowCopyPath, folder));
                    }

                    foreach (var extension in extensions)
                    {
                        //Copy files to add ons and insert information in Database
                        await ProcessAddOn(extension, (path, extensionShadowCopyPath, logo) =>
                        {
                            allExtensionShadowCopyPaths.Add(extensionShadowCopyPath);
                            FileService.CopyIfNotExists(path, extensionShadowCopyPath);
                            AddOnRepository.Insert(extension, logo, extensionShadowCopyPath);
                        });
                    }
                    OnAddOnLoadComplete();
                });
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "InitializeAndEquipAddOnsAsync", e);
            }
        }

        private void Catalog_PackageInstalled(AppExtensionCatalog sender, AppExtensionPackageInstalledEventArgs args)
        {
            try
            {
                // Catalog events for the package whose family name equals
                // EnvironmentConstants.PackageFamilyName are ignored.
                if (args.Package.Id.FamilyName != EnvironmentConstants.PackageFamilyName)
                {
                    // The try only covers the family-name check and queueing the work; exceptions
                    // thrown inside the queued lambda do not reach the catch below.
                    dispatcher.BeginInvoke(async () =>
                    {
                        foreach (var ext in args.Extensions)
                        {
                            await ProcessAddOn(ext, (path, extensionShadowCopyPath, logo) =>
                            {
                                FileService.CopyIfNotExists(path, extensionShadowCopyPath);
                                AddOnRepository.Insert(ext, logo, extensionShadowCopyPath);
                            });
                            // LoadDisabled runs after each extension is processed, not once after
                            // the loop.
                            SaveService.LoadDisabled();
                        }

                        // The "LoadAddOns()" string goes to every Messenger recipient registered
                        // for string messages.
                        Messenger.Default.Send<string>("LoadAddOns()");
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "Catalog_PackageInstalled", e);
            }
        }

        private void Catalog_PackageUpdated(AppExtensionCatalog sender, AppExtensionPackageUpdatedEventArgs args)
        {
            try
            {
                // An update arrives after PackageUpdating has already unloaded the add-on and
                // cleared its old folder; the new InstalledDate gives the reprocessed extension a
                // fresh shadow-copy folder.
                if (args.Package.Id.FamilyName != EnvironmentConstants.PackageFamilyName)
                {
                    dispatcher.BeginInvoke(async () =>
                    {
                        foreach (var ext in args.Extensions)
                        {
                            await ProcessAddOn(ext, (path, extensionShadowCopyPath, logo) =>
                            {
                                FileService.CopyIfNotExists(path, extensionShadowCopyPath);
                                AddOnRepository.Insert(ext, logo, extensionShadowCopyPath);
                            });
                            SaveService.LoadDisabled();
                        }

                        Messenger.Default.Send<string>("LoadAddOns()");
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "Catalog_PackageUpdated", e);
            }
        }
        private void Catalog_PackageUpdating(AppExtensionCatalog sender, AppExtensionPackageUpdatingEventArgs args)
        {
            try
            {
                if (args.Package.Id.FamilyName != EnvironmentConstants.PackageFamilyName)
                {
                    dispatcher.BeginInvoke(() =>
                    {
                        // The entry is only unloaded, not deleted, because PackageUpdated inserts
                        // it again once the new version is installed.
                        AddOnRepository.Unload(args.Package.Id.FamilyName);
                        // The folder is located by family name alone, which matches the
                        // family-name prefix ProcessAddOn uses when naming shadow-copy folders.
                        var extensionShadowCopyPath = FileService.GetDirectoryThatContains(ShadowCopyPath, args.Package.Id.FamilyName);
                        FileService.TryCleanupFiles(extensionShadowCopyPath);
                        Messenger.Default.Send<string>("LoadAddOns()");
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "Catalog_PackageUpdating", e);
            }
        }

        private void Catalog_PackageUninstalling(AppExtensionCatalog sender, AppExtensionPackageUninstallingEventArgs args)
        {
            try
            {
                if (args.Package.Id.FamilyName != EnvironmentConstants.PackageFamilyName)
                {
                    dispatcher.BeginInvoke(() =>
                    {
                        // Unlike the updating case, the repository entry is deleted outright,
                        // since no matching PackageUpdated follows.
                        AddOnRepository.Delete(args.Package.Id.FamilyName);
                        var extensionShadowCopyPath = FileService.GetDirectoryThatContains(ShadowCopyPath, args.Package.Id.FamilyName);
                        FileService.TryCleanupFiles(extensionShadowCopyPath);
                        Messenger.Default.Send<string>("LoadAddOns()");
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "Catalog_PackageUninstalling", e);
            }
        }

        public async Task<bool> RemoveAddOn(IAddOn addOn)
        {
            // The catalog decides whether removal happens and returns the result; if the package
            // is removed, repository and file cleanup happen through Catalog_PackageUninstalling.
            // appCatalog is assigned only by InitializeAndEquipAddOnsAsync.
            return await appCatalog.RequestRemovePackageAsync(addOn.AppExtension.Package.Id.FullName);
        }

        private void Catalog_PackageStatusChanged(AppExtensionCatalog sender, AppExtensionPackageStatusChangedEventArgs args)
        {
            try
            {
                if (args.Package.Id.FamilyName != EnvironmentConstants.PackageFamilyName)
                {
                    dispatcher.BeginInvoke(() =>
                    {
                        // When VerifyIsOK fails: an offline package is unloaded; a package that is
                        // neither servicing nor deploying is deleted; a package that is servicing
                        // or deploying keeps its entry unchanged, though the message below is
                        // still sent.
                        if (!args.Package.Status.VerifyIsOK())
                        {
                            if (args.Package.Status.PackageOffline)
                            {
                                //Set is loaded to false
                                AddOnRepository.Unload(args.Package.Id.FamilyName);
                            }
                            else if (!args.Package.Status.Servicing && !args.Package.Status.DeploymentInProgress)
                            {
                                AddOnRepository.Delete(args.Package.Id.FamilyName);
                            }
                        }
                        else
                        {
                            //Something changed 
                            AddOnRepository.Reload(args.Package.Id.FamilyName);
                        }

                        Messenger.Default.Send<string>("LoadAddOns()");
                    });
                }
            }
            catch (Exception e)
            {
                ErrorLogService.LogException("AppAddOnManager", "Catalog_PackageStatusChanged", e);
            }
        }

        private async Task ProcessAddOn(AppExtension ext, Action<string, string, BitmapImage> onAddOnReady)
        {
            var extensionPackageFamilyName = ext.AppInfo.PackageFamilyName;

            // Extensions whose package fails VerifyIsOK are skipped entirely, so the callback
            // never runs for them and nothing is copied or inserted.
            if (ext.Package.Status.VerifyIsOK())
            {
                try
                {
                    var publicFolder = await ext.GetPublicFolderAsync();
                    ext.GetExtensionPropertiesAsync();

                    // The using declaration disposes the logo stream when the method returns,
                    // after SetSource has consumed it.
                    using var logoStream = await ext.AppInfo.DisplayInfo.GetLogo(new Size(1, 1)).OpenReadAsync();
                    var logo = new BitmapImage();
                    logo.SetSource(logoStream);

                    // With no public folder the callback is not invoked, so the extension gets
                    // neither a shadow copy nor a repository entry, although the logo was still
                    // built.
                    if (publicFolder != null)
                    {
                        onAddOnReady(
                            publicFolder.Path,
                            //Make shadow copy paths unique for updating
                            Path.Combine(ShadowCopyPath, string.Concat(extensionPackageFamilyName,
                                ext.Package.InstalledDate.ToUnixTimeSeconds().ToString())),
                            logo);
                    }
                }
                catch (Exception e)
                {
                    // Failures in one extension are logged and swallowed, so callers looping over
                    // several extensions continue with the next one.
                    ErrorLogService.LogException("AppAddOnManager", "ProcessAddOn", e);
                }
            }
        }
    }
}
