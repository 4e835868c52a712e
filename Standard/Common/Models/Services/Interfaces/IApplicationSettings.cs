namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// The user's settings of the launcher.
    /// </summary>
    public interface IApplicationSettings
    {
        bool LaunchOnStartup { get; set; }

        bool WidgetsOnTop { get; set; }

        bool IsFirstRun { get; set; }

        bool IsDeveloperMode { get; set; }
    }
}
