/*
 * Settable form of a skin catalog entry and the element type of CatalogEntries.Skins; every member
 * has a public setter.
 */
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;

namespace WindowsWidgets.Standard.Common.Models.Extension.Core
{
    public class SkinExtensionCatalog : ISkinExtensionCatalog
    {
        public string GuidIdentifier { get; set; }

        public string DisplayName { get; set; }

        public string Version { get; set; }

        public string PackageFamilyName { get; set; }

        public string FileName { get; set; }
    }
}
