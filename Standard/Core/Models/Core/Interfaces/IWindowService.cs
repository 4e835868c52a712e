/*
 * Contract for opening a widget's skin settings window with its widget and skin catalogs and
 * optional skin data, and completing it as confirmed or cancelled. DialogOpened is a settable
 * callback.
 */
using System;
using System.Threading.Tasks;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Core.Interfaces
{
    /// <summary>
    /// Opens the skin settings window of a widget.
    /// </summary>
    public interface IWindowService
    {
        Action<string, ISkinExtensionCatalog, string> DialogOpened { get; set; }

        void CloseDialog(bool isConfirmed);

        Task<bool> ShowSkinSettingsWindow(string extensionIdentifier, IWidgetExtensionCatalog widgetExtensionCatalog, ISkinExtensionCatalog skinExtensionCatalog, string skinData = "");
    }
}
