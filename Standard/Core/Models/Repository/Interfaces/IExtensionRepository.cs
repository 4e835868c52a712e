/*
 * Contract for widget instances: inserting a validated instance, and per-catalog delete, reload
 * and unload. It also applies skins to one or all widgets, changes the position, topmost state and
 * foreground of all windows, and saves, exits and closes every widget asynchronously.
 */
using System.Threading.Tasks;
using WindowsWidgets.Standard.Core.Models.Repository.Core;

namespace WindowsWidgets.Standard.Core.Models.Repository.Interfaces
{
    /// <summary>
    /// Widget instances: their records and their running windows.
    /// </summary>
    public interface IExtensionRepository
    {
        /// <summary>
        /// isUserLaunched is optional and false unless the caller passes it.
        /// </summary>
        void InsertInstance(ValidatedOutput validatedOutput, bool isUserLaunched = false);

        void DeleteInstance(string catalogId);

        void ReloadInstance(string catalogId);

        void UnloadInstance(string catalogId);

        void ApplySingleSkin(string extensionIdentifier, string skinCatalogId, string skinData = "");

        void ApplyAllSkin(string skinCatalogId, string skinData = "");

        void SetAllWindowPosition(int left, int top);

        void SetAllWindowTopMost(bool topMost);

        void SetAllWindowForeground();

        Task SaveAllWidget();

        Task ExitAll();

        Task CloseAll();
    }
}
