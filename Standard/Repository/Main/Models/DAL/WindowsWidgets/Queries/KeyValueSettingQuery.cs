using System.Linq;

using Microsoft.EntityFrameworkCore;

using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;

namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries
{
    /// <summary>
    /// Settings stored as text under a key. Each call is one unit of work of the store.
    /// </summary>
    public class KeyValueSettingQuery : IKeyValueSettingQuery
    {
        #region Constructor

        internal KeyValueSettingQuery(WidgetRepository widgetRepository)
        {
            WidgetRepository = widgetRepository;
        }

        #endregion Constructor

        #region Private Properties

        private WidgetRepository WidgetRepository { get; set; }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// The value of the key, or null when it is missing.
        /// </summary>
        /// <param name="key"></param>
        public string GetSettingValue(string key)
        {
            return WidgetRepository.Execute(context => context.KeyValueSettings
                .AsNoTracking()
                .Where(s => s.Key == key)
                .Select(s => s.Value)
                .FirstOrDefault());
        }

        /// <summary>
        /// Inserts the key or updates its value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void UpdateSetting(string key, string value)
        {
            WidgetRepository.Execute(context => {
                var setting = context.KeyValueSettings.Find(key);

                if (setting == null) {
                    context.KeyValueSettings.Add(new KeyValueSetting { Key = key, Value = value });
                } else {
                    setting.Value = value;
                }

                return context.SaveChanges();
            });
        }

        #endregion Public Methods
    }
}
