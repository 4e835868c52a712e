using System;
using System.Collections.Generic;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces
{
    /// <summary>
    /// Stored widget instances.
    /// </summary>
    public interface IExtensionInstanceQuery
    {
        void AddInstance(ExtensionInstance extensionInstance);

        void DeleteInstance(Guid id);

        /// <summary>
        /// The instance with the id, or null.
        /// </summary>
        ExtensionInstance FindInstance(Guid id);

        void ChangeEnable(Guid id, bool isEnabled);

        void UpdateSkin(Guid id, string skinCatalogId, string skinData);

        void UpdateWidgetData(Guid id, string widgetData);

        /// <summary>
        /// How many records, enabled or not, the widget catalog has.
        /// </summary>
        int NumberOfInstances(string widgetCatalogId);

        List<ExtensionInstance> GetAll(bool isEnabled);

        /// <summary>
        /// Records whose widget or skin catalog id is the given id.
        /// </summary>
        List<ExtensionInstance> GetAll(string catalogId);

        List<ExtensionInstance> GetAll(string catalogId, bool isEnabled);
    }
}
