using GalaSoft.MvvmLight;
using Windows.ApplicationModel.AppExtensions;
using Windows.UI.Xaml.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Common.Models.Extension.Core;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Utilities.Helpers;

namespace WindowsWidgets.WPF.Core.Models.Extension
{

    /// <summary>
    /// Class that holds our application extension infomation 
    /// </summary>
    public class AddOn : ViewModelBase, IAddOn
    {
        private readonly object lockSync = new object();
        public AddOn(IUnityContainer unityContainer, AppExtension appExtension, BitmapImage logo, string extensionShadowCopyPath)
        {
            UnityContainer = unityContainer;
            ExtensionShadowCopyPath = extensionShadowCopyPath;
            AppExtension = appExtension;
            Logo = logo;
            // UniqueId joins the app user model id and extension id with "!", so two extensions in
            // one package get distinct ids.
            UniqueId = appExtension.AppInfo.AppUserModelId + "!" + appExtension.Id;
            Extensions = new List<ICoreExtensionCatalog>(); 
            // Runs in the constructor after Extensions is created and AppExtension is set, since
            // LoadCatalog uses both.
            LoadCatalog();
        }

        IUnityContainer UnityContainer { get; set; }

        ICommonConstants CommonConstants => UnityContainer.Resolve<ICommonConstants>();

        IFileService FileService => UnityContainer.Resolve<IFileService>();
        /// <summary>
        /// Gets the extensionShadowCopyPath. 
        /// </summary>
        public string ExtensionShadowCopyPath { get; set; }

        public string NetCoreExtensionFolder
        {
            get
            {
                return FileService.SearchForExistingFolderPath(ExtensionShadowCopyPath, CommonConstants.SupportedNetVersions);
            }
        }

        /// <summary>
        /// Gets the AppExtension. 
        /// </summary>
        public AppExtension AppExtension { get; private set; }

        /// <summary>
        /// Gets the Logo. 
        /// </summary>
        public BitmapImage Logo { get; private set; }

        /// <summary>
        /// Gets the UniqueId. 
        /// </summary>
        public string UniqueId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the IsEnabled. 
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the IsOffline. 
        /// </summary>
        public bool Offline { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the IsLoaded. 
        /// </summary>
        public bool Loaded { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the IsVisible. 
        /// </summary>
        public bool IsVisible { get; private set; }

        public List<ICoreExtensionCatalog> Extensions { get; set; }

        /// <summary>
        /// Method that updates the application extension
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="logo"></param>
        public void Update(AppExtension ext, BitmapImage logo)
        {
            AppExtension = ext;
            Logo = logo;
            MarkAsLoaded();
        }

        /// <summary>
        /// Method that sets the application extension as Loaded
        /// </summary>
        public void MarkAsLoaded()
        {
            if (!(AppExtension is null))
            {
                // A package whose status does not verify is not marked loaded and keeps its
                // current flags.
                if (!AppExtension.Package.Status.VerifyIsOK()) return;
            }

            Enabled = true;
            Loaded = true;
            IsVisible = true;
            Offline = false;
        }


        /// <summary>
        /// Method that sets the application extension as Enabled
        /// </summary>
        public void Enable()
        {
            Enabled = true;
            MarkAsLoaded();
        }

        /// <summary>
        /// Method that sets the application extension as Unloaded and Invisible
        /// </summary>
        public void Unload()
        {
            // Locked so concurrent unloads do not interleave the status checks with the flag
            // changes.
            lock (lockSync)
            {
                if (Loaded)
                {
                    if (!AppExtension.Package.Status.VerifyIsOK())
                    {
                        // Offline is set only when the status fails verification because the
                        // package is offline.
                        if (AppExtension.Package.Status.PackageOffline)
                        {
                            Offline = true;
                        }
                    }
                    Loaded = false;
                    IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Method that sets the application extension as Disabled and Unloaded.
        /// </summary>
        public void Disable()
        {
            // Only acts on an enabled add-on, so repeated Disable calls do not unload again.
            if (Enabled)
            {
                Enabled = false;
                Unload();
            }
        }


        public void LoadCatalog()
        {
           string catalogPath =  Path.Combine(ExtensionShadowCopyPath, "Definitions", "extensions.json");
            // A missing catalog file leaves Extensions empty without raising an error.
            if (File.Exists(catalogPath))
            {
                var text = File.ReadAllText(catalogPath);
                // The catalog file is stored encoded and must be decoded before JSON parsing.
                var json = BasicHashFunction.Decrypt(text);
                var catalog = JsonConvert.DeserializeObject<CatalogEntries>(json);
                // Null skin or widget lists are skipped, so a catalog with only one kind still
                // loads.
                if (!(catalog.Skins is null)) Extensions.AddRange(catalog.Skins);
                if (!(catalog.Widgets is null)) Extensions.AddRange(catalog.Widgets);
                // Every entry in Extensions is stamped, including any added before; calling
                // LoadCatalog again appends duplicates.
                foreach (var extension in Extensions)
                {
                    extension.PackageFamilyName = AppExtension.AppInfo.PackageFamilyName;
                }

            }
        }

    }

}
