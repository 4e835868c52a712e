using System.Collections.Generic;
using Windows.ApplicationModel.AppExtensions;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Extension.Interfaces
{
    /// <summary>
    /// An installed add-on package and the widgets and skins of its catalog.
    /// </summary>
    public interface IAddOn
    {
        AppExtension AppExtension { get; }

        /// <summary>
        /// The framework folder of the add-on's shadow copy, which holds its files.
        /// </summary>
        string NetCoreExtensionFolder { get; }

        List<ICoreExtensionCatalog> Extensions { get; set; }

        void MarkAsLoaded();

        void Unload();
    }
}
