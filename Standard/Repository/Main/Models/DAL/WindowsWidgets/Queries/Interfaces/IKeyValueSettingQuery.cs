namespace WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces
{
    /// <summary>
    /// Settings stored as text under a key.
    /// </summary>
    public interface IKeyValueSettingQuery
    {
        /// <summary>
        /// The value of the key, or null when it is missing.
        /// </summary>
        string GetSettingValue(string key);

        /// <summary>
        /// Inserts the key or updates its value.
        /// </summary>
        void UpdateSetting(string key, string value);
    }
}
