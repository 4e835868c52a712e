using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using Unity;

using WindowsWidgets.Standard.Common.Utilities.Extensions;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Standard.Repository.Maps.Interfaces;

namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts
{
    /// <summary>
    /// The widget data store on a SQLite file. Calls come from the UI thread, the save timer and
    /// IPC threads at once, so every unit of work runs under one lock shared by the store, on a
    /// fresh context that is disposed afterwards: no tracked state outlives a call, and the
    /// entities handed out are detached copies.
    /// </summary>
    public class WidgetRepository : DbContext, IWidgetRepository
    {
        #region Fields

        /// <summary>
        /// Shared by this store and every context it opens for a unit of work.
        /// </summary>
        private readonly object locker;

        private readonly string connectionString;

        private IExtensionInstanceQuery extensionInstanceQuery;

        private IKeyValueSettingQuery keyValueSettingQuery;

        /// <summary>
        /// The settings that SeedDb adds when they are missing, with their defaults.
        /// </summary>
        private static IEnumerable<KeyValueSetting> DefaultSettings => new[] {
            new KeyValueSetting { Key = "SeenChangeLogVersion", Value = "3.3.39.0" },
            new KeyValueSetting { Key = "NextReviewDate", Value = DateTime.UtcNow.AddDays(14).ToEpochTime().ToString() },
            new KeyValueSetting { Key = "LoadedBaseWidgets", Value = "false" },
            new KeyValueSetting { Key = "LoadedProWidgets", Value = "false" },
            new KeyValueSetting { Key = "MigratedFromv3", Value = "false" }
        };

        #endregion Fields

        #region Constructor

        public WidgetRepository(IUnityContainer unityContainer, string connectionString)
            : this(unityContainer, connectionString, new object())
        {
        }

        /// <summary>
        /// A context for one unit of work, sharing the lock of the store that opened it.
        /// </summary>
        private WidgetRepository(IUnityContainer unityContainer, string connectionString, object locker)
        {
            UnityContainer = unityContainer;
            this.connectionString = connectionString;
            this.locker = locker;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Public Properties

        public DbSet<ExtensionInstance> ExtensionInstances { get; set; }

        public DbSet<KeyValueSetting> KeyValueSettings { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The query object for IExtensionInstanceQuery or IKeyValueSettingQuery.
        /// </summary>
        /// <typeparam name="TQuery"></typeparam>
        public TQuery GetQuery<TQuery>()
        {
            if (typeof(TQuery) == typeof(IExtensionInstanceQuery)) {
                return (TQuery)(extensionInstanceQuery ??= new ExtensionInstanceQuery(this));
            }

            if (typeof(TQuery) == typeof(IKeyValueSettingQuery)) {
                return (TQuery)(keyValueSettingQuery ??= new KeyValueSettingQuery(this));
            }

            throw new NotSupportedException(string.Format("The widget repository has no query {0}.", typeof(TQuery).Name));
        }

        /// <summary>
        /// Creates the tables when they are missing and adds each missing setting with its
        /// default. Values already stored are kept.
        /// </summary>
        public void SeedDb()
        {
            Execute(context => {
                context.Database.EnsureCreated();

                foreach (var setting in DefaultSettings) {
                    if (!context.KeyValueSettings.Any(s => s.Key == setting.Key)) {
                        context.KeyValueSettings.Add(setting);
                    }
                }

                context.SaveChanges();
                return true;
            });
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Runs one unit of work under the store's lock on a fresh context.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="work"></param>
        internal TResult Execute<TResult>(Func<WidgetRepository, TResult> work)
        {
            lock (locker) {
                using (var context = new WidgetRepository(UnityContainer, connectionString, locker)) {
                    return work(context);
                }
            }
        }

        #endregion Internal Methods

        #region Protected Methods

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured) {
                optionsBuilder.UseSqlite(connectionString);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            UnityContainer.Resolve<IMapping>().Map(modelBuilder);
        }

        #endregion Protected Methods
    }
}
