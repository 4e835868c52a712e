namespace WindowsWidgets.Standard.Core.Models.Repository.Interfaces
{
    public interface ISaveRepository
    {
        /// <summary>
        /// Version of the running package.
        /// </summary>
        string Version { get; }
    }
}
