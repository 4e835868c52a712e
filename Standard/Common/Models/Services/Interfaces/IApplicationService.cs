/*
 * Actions on the launcher as a whole. ShutdownApplication and LaunchSendEmail return tasks the
 * caller can await; the other members are synchronous void calls.
 */
using System.Threading.Tasks;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Actions on the application and its main window.
    /// </summary>
    public interface IApplicationService
    {
        void ToggleStartup(bool isEnabled);

        void LaunchUrl(string url);

        Task LaunchSendEmail(string email, string subject, string body = "");

        Task ShutdownApplication();

        void RestartApplication();

        void HideMainWindow(bool isStartupHide = false);

        void ShowMainWindow();
    }
}
