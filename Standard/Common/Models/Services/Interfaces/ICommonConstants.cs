namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Values shared by the launcher and its hosting library.
    /// </summary>
    public interface ICommonConstants
    {
        string LogDisplayName { get; }

        /// <summary>
        /// Version of the add-on contract this host supports.
        /// </summary>
        string ExtensionVersion { get; }

        /// <summary>
        /// Pipe name on which the launcher serves its functions to widgets.
        /// </summary>
        string CommonHostEndpoint { get; }

        /// <summary>
        /// Names of the framework folders an add-on may ship its files in.
        /// </summary>
        string[] SupportedNetVersions { get; }
    }
}
