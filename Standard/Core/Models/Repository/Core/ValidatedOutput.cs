/*
 * Carries one widget instance through launch checks, with the skin and widget catalogs it resolved
 * to, the messages collected for it and an error flag.
 */
using System.Collections.Generic;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

namespace WindowsWidgets.Standard.Core.Models.Repository.Core
{
    /// <summary>
    /// An instance with the catalogs it resolved to and the messages of the check that failed.
    /// </summary>
    public class ValidatedOutput
    {
        public ValidatedOutput(ExtensionInstance extensionInstance, ISkinExtensionCatalog skinExtensionCatalog, IWidgetExtensionCatalog widgetExtensionCatalog)
        {
            ExtensionInstance = extensionInstance;
            SkinExtensionCatalog = skinExtensionCatalog;
            WidgetExtensionCatalog = widgetExtensionCatalog;
        }

        public ExtensionInstance ExtensionInstance { get; }

        public ISkinExtensionCatalog SkinExtensionCatalog { get; }

        public IWidgetExtensionCatalog WidgetExtensionCatalog { get; }

        /// <summary>
        /// Created empty with the object and getter-only, so callers add to this list and never
        /// replace it.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Defaults to false and is not derived from Messages, so the list can hold entries while
        /// this flag stays false.
        /// </summary>
        public bool IsError { get; set; }
    }
}
