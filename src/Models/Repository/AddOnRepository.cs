/*
 * Keeps an observable in-memory list of add-ons, each built from an app extension, its logo and a
 * shadow-copy path. Delete, Unload and Reload pick add-ons by package family name and pass each of
 * their extensions' GUIDs to the matching instance call on the extension repository. Delete and
 * Unload then unload the add-on and drop it from the list, while Reload marks it loaded and keeps
 * it. GetExtensionCatalogs collects every add-on's extensions of one catalog type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;
using Windows.ApplicationModel.AppExtensions;
using Windows.UI.Xaml.Media.Imaging;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.WPF.Core.Models.Extension;

namespace WindowsWidgets.WPF.Core.Models.Repository
{
    public class AddOnRepository : IAddOnRepository
    {
        public AddOnRepository(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
            AddOns = new ObservableCollection<IAddOn>();
        }

        private IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Looked up in the container on every access rather than stored by the constructor.
        /// </summary>
        private IExtensionRepository ExtensionRepository => UnityContainer.Resolve<IExtensionRepository>();

        public ObservableCollection<IAddOn> AddOns { get; set; }

        public void Insert(AppExtension extension, BitmapImage logo, string extensionShadowCopyPath)
        {
            // There is no duplicate check, so inserting the same extension twice adds two entries.
            AddOns.Add(new AddOn(UnityContainer, extension, logo, extensionShadowCopyPath));
        }

        public void Delete(string packageFamilyName)
        {
            // ToList snapshots the matches so that removing from AddOns inside ForEach does not
            // change the collection being enumerated. With no match nothing happens.
            AddOns.Where(ext => ext.AppExtension.Package.Id.FamilyName == packageFamilyName).ToList().ForEach(e =>
            {
                foreach (var ext in e.Extensions)
                {
                    ExtensionRepository.DeleteInstance(ext.GuidIdentifier);
                }
                // Instances are deleted before the add-on itself is unloaded and removed.
                e.Unload();
                AddOns.Remove(e);
            });
        }

        public void Unload(string packageFamilyName)
        {
            // Same snapshot as in Delete, for the same reason.
            AddOns.Where(ext => ext.AppExtension.Package.Id.FamilyName == packageFamilyName).ToList().ForEach(e =>
            {
                foreach (var ext in e.Extensions)
                {
                    ExtensionRepository.UnloadInstance(ext.GuidIdentifier);
                }
                e.Unload();
                AddOns.Remove(e);
            });
        }

        public void Reload(string packageFamilyName)
        {
            AddOns.Where(ext => ext.AppExtension.Package.Id.FamilyName == packageFamilyName).ToList().ForEach(e =>
            {
                foreach (var ext in e.Extensions)
                {
                    ExtensionRepository.ReloadInstance(ext.GuidIdentifier);
                }
                // Unlike Delete and Unload, the add-on stays in the list.
                e.MarkAsLoaded();
            });
        }

        public IEnumerable<TCatalog> GetExtensionCatalogs<TCatalog>() where TCatalog : class, ICoreExtensionCatalog
        {
            // A new list is built on each call, ordered by add-on and then by extension. It is
            // empty when no extension is a TCatalog.
            var children = new List<TCatalog>();
            foreach (var addOn in AddOns)
            {
                foreach (var child in addOn.Extensions.Where(p => p is TCatalog))
                {
                    children.Add(child as TCatalog);
                }
            }

            return children;
        }
    }
}
