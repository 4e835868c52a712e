using System;
using System.Threading.Tasks;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Extension.Interfaces
{
    /// <summary>
    /// Starts widget processes and drives their windows.
    /// </summary>
    public interface IExtensionController
    {
        /// <summary>
        /// Starts the widget's process; throws when it cannot be started.
        /// </summary>
        void LaunchWidget(Guid extensionIdentifier, ISkinExtensionCatalog skinExtensionCatalog, IWidgetExtensionCatalog widgetExtensionCatalog, string skinData, string widgetData, bool isUserLaunched);

        Task ApplySkin(Guid extensionIdentifier, ISkinExtensionCatalog skinExtensionCatalog, string skinData);

        Task SetWindowPosition(Guid extensionIdentifier, int left, int top);

        Task SetWindowTopMost(Guid extensionIdentifier, bool topMost);

        Task SetWindowForeground(Guid extensionIdentifier);

        Task<string> GetSaveableData(Guid extensionIdentifier);

        Task ExitWidget(Guid extensionIdentifier);
    }
}
