namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Brings the widgets of the earlier version of the app into the widget store.
    /// </summary>
    public interface IMigrationService
    {
        void TryMigrate(bool migratePro);

        void Migrate(bool migratePro);

        void MigrateNotes();
    }
}
