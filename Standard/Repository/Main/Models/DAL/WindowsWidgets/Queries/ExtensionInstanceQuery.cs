using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;

namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries
{
    /// <summary>
    /// Stored widget instances. Each call is one unit of work of the store; the instances it
    /// returns are detached copies, and changes to an unknown id do nothing.
    /// </summary>
    public class ExtensionInstanceQuery : IExtensionInstanceQuery
    {
        #region Constructor

        internal ExtensionInstanceQuery(WidgetRepository widgetRepository)
        {
            WidgetRepository = widgetRepository;
        }

        #endregion Constructor

        #region Private Properties

        private WidgetRepository WidgetRepository { get; set; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Stores the instance; the context that tracked it is gone when the call returns.
        /// </summary>
        /// <param name="extensionInstance"></param>
        public void AddInstance(ExtensionInstance extensionInstance)
        {
            WidgetRepository.Execute(context => {
                context.ExtensionInstances.Add(extensionInstance);
                return context.SaveChanges();
            });
        }

        public void DeleteInstance(Guid id)
        {
            Update(id, (context, e) => context.ExtensionInstances.Remove(e));
        }

        /// <summary>
        /// The instance with the id, or null.
        /// </summary>
        /// <param name="id"></param>
        public ExtensionInstance FindInstance(Guid id)
        {
            return WidgetRepository.Execute(context => context.ExtensionInstances
                .AsNoTracking()
                .FirstOrDefault(e => e.Id == id));
        }

        public void ChangeEnable(Guid id, bool isEnabled)
        {
            Update(id, (context, e) => e.IsEnabled = isEnabled);
        }

        public void UpdateSkin(Guid id, string skinCatalogId, string skinData)
        {
            Update(id, (context, e) => {
                e.SkinCatalogId = skinCatalogId;
                e.SkinData = skinData;
            });
        }

        public void UpdateWidgetData(Guid id, string widgetData)
        {
            Update(id, (context, e) => e.WidgetData = widgetData);
        }

        /// <summary>
        /// How many records, enabled or not, the widget catalog has.
        /// </summary>
        /// <param name="widgetCatalogId"></param>
        public int NumberOfInstances(string widgetCatalogId)
        {
            return WidgetRepository.Execute(context => context.ExtensionInstances
                .Count(e => e.WidgetCatalogId == widgetCatalogId));
        }

        public List<ExtensionInstance> GetAll(bool isEnabled)
        {
            return WidgetRepository.Execute(context => context.ExtensionInstances
                .AsNoTracking()
                .Where(e => e.IsEnabled == isEnabled)
                .ToList());
        }

        /// <summary>
        /// Records whose widget or skin catalog id is the given id.
        /// </summary>
        /// <param name="catalogId"></param>
        public List<ExtensionInstance> GetAll(string catalogId)
        {
            return WidgetRepository.Execute(context => context.ExtensionInstances
                .AsNoTracking()
                .Where(e => e.WidgetCatalogId == catalogId || e.SkinCatalogId == catalogId)
                .ToList());
        }

        /// <summary>
        /// Records whose widget or skin catalog id is the given id, with the enabled flag.
        /// </summary>
        /// <param name="catalogId"></param>
        /// <param name="isEnabled"></param>
        public List<ExtensionInstance> GetAll(string catalogId, bool isEnabled)
        {
            return WidgetRepository.Execute(context => context.ExtensionInstances
                .AsNoTracking()
                .Where(e => (e.WidgetCatalogId == catalogId || e.SkinCatalogId == catalogId) && e.IsEnabled == isEnabled)
                .ToList());
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Applies the change to the stored instance with the id and saves it; nothing happens
        /// when there is none.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="change"></param>
        private void Update(Guid id, Action<WidgetRepository, ExtensionInstance> change)
        {
            WidgetRepository.Execute(context => {
                var instance = context.ExtensionInstances.Find(id);

                if (instance == null) {
                    return 0;
                }

                change(context, instance);
                return context.SaveChanges();
            });
        }

        #endregion Private Methods
    }
}
