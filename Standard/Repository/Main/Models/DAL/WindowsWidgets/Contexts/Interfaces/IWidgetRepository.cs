namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces
{
    /// <summary>
    /// The widget data store: its queries and its first-run content.
    /// </summary>
    public interface IWidgetRepository
    {
        /// <summary>
        /// A query over this store, such as IExtensionInstanceQuery or IKeyValueSettingQuery.
        /// </summary>
        TQuery GetQuery<TQuery>();

        /// <summary>
        /// Creates the tables and adds each missing setting with its default.
        /// </summary>
        void SeedDb();
    }
}
