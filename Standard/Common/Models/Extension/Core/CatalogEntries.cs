using System.Collections.Generic;

namespace WindowsWidgets.Standard.Common.Models.Extension.Core
{
    /// <summary>
    /// The catalog of an add-on, read from its Definitions/extensions.json.
    /// </summary>
    public class CatalogEntries
    {
        public List<SkinExtensionCatalog> Skins { get; set; }

        public List<WidgetExtensionCatalog> Widgets { get; set; }
    }
}
