namespace ExtensionHosting.Models.IPC.Interfaces
{
    /// <summary>
    /// What the launcher serves to widgets and to a second copy of itself.
    /// </summary>
    public interface ILauncherFunctions
    {
        /// <summary>
        /// A widget tells that it is closing.
        /// </summary>
        void NotifyShutdown(string extensionIdentifier);

        /// <summary>
        /// A widget asks for its skin settings window.
        /// </summary>
        void ChangeSkinWindow(string extensionIdentifier);

        void ShowMainWindow();
    }
}
