/*
 * Contract for the loaded add-ons: a settable observable collection for binding, insertion from an
 * app extension with its logo and shadow-copy path, and delete, unload and reload keyed by package
 * family name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Windows.ApplicationModel.AppExtensions;
using Windows.UI.Xaml.Media.Imaging;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Repository.Interfaces
{
    /// <summary>
    /// The loaded add-ons and their catalogs.
    /// </summary>
    public interface IAddOnRepository
    {
        ObservableCollection<IAddOn> AddOns { get; set; }

        void Insert(AppExtension extension, BitmapImage logo, string extensionShadowCopyPath);

        void Delete(string packageFamilyName);

        void Unload(string packageFamilyName);

        void Reload(string packageFamilyName);

        /// <summary>
        /// The constraint admits only reference types implementing ICoreExtensionCatalog, such as
        /// the widget and skin catalog interfaces.
        /// </summary>
        IEnumerable<TCatalog> GetExtensionCatalogs<TCatalog>() where TCatalog : class, ICoreExtensionCatalog;
    }
}
