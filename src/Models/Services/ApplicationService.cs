/*
 * Carries out app-level actions: registering the startup task, opening URLs and mail drafts
 * through the shell, restarting or shutting down, and showing or hiding the main window. Only the
 * Unity container is held; the repository, App and MainWindow are resolved from it when each
 * action runs.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using Windows.ApplicationModel;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.WPF.Core.Views;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class ApplicationService : IApplicationService
    {
        public ApplicationService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        private IUnityContainer UnityContainer { get; set; }

        private ISaveRepository SaveRepository => UnityContainer.Resolve<ISaveRepository>();

        /// <summary>
        /// Looks up the startup task by its id, then either requests enabling, which can be
        /// refused, or disables it. Callers get no task back, so they continue before the request
        /// finishes.
        /// </summary>
        public async void ToggleStartup(bool isEnabled)
        {
            var startupTask = await StartupTask.GetAsync("WidgetsDesktopTask");
            if (isEnabled)
                await startupTask.RequestEnableAsync();
            else
                startupTask.Disable();
        }

        public void LaunchUrl(string url)
        {
            // UseShellExecute makes the shell open the URL with its default handler instead of
            // treating it as an executable path.
            Process.Start(new ProcessStartInfo()
            {
                FileName = url,
                UseShellExecute = true
            });
        }

        /// <summary>
        /// For example, subject "Bug" with version 1.2 gives subject=Bug%201.2, and the default
        /// empty body gives an empty body= parameter.
        /// </summary>
        public async Task LaunchSendEmail(string email, string subject, string body = "")
        {
            // Subject and body are escaped as URI data; the app version is appended to the subject.
            await Windows.System.Launcher.LaunchUriAsync(new Uri($@"mailto:{email}?subject={Uri.EscapeDataString($"{subject} {SaveRepository.Version}")}&body={Uri.EscapeDataString(body)}"));
        }

        public async Task ShutdownApplication()
        {
            UnityContainer.Resolve<App>().Shutdown();
        }

        public async void RestartApplication()
        {
            // The new instance is started from this executable's path before this one shuts down.
            Process.Start(Environment.ProcessPath);
            await ShutdownApplication();
        }

        public void HideMainWindow(bool isStartupHide = false)
        {
            // A startup hide runs one show/hide cycle at 1x1 pixels so no full-size window
            // appears, then sets 1000x700 for later shows.
            if (isStartupHide)
            {
                UnityContainer.Resolve<MainWindow>().Width = 1;
                UnityContainer.Resolve<MainWindow>().Height = 1;
                UnityContainer.Resolve<MainWindow>().Show();
                UnityContainer.Resolve<MainWindow>().Hide();
                UnityContainer.Resolve<MainWindow>().Width = 1000;
                UnityContainer.Resolve<MainWindow>().Height = 700;
            }
            else
                UnityContainer.Resolve<MainWindow>().Hide();
        }

        public void ShowMainWindow()
        {
            UnityContainer.Resolve<MainWindow>().Show();
            UnityContainer.Resolve<MainWindow>().Activate();
        }
    }
}
