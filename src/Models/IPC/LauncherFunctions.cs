/*
 * Serves requests from launched widget processes by acting on the host: it removes a stored widget
 * instance, opens the skin settings window for one, or brings up the main window. Every
 * collaborator is resolved from the Unity container at the moment it is used rather than held, and
 * the two instance-based calls parse the identifier as a Guid, logging any failure instead of
 * letting it reach the caller.
 */
using ExtensionHosting.Models.IPC.Interfaces;
using System;
using System.Linq;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.IPC
{
    public class LauncherFunctions : ILauncherFunctions
    {
        public LauncherFunctions(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }


        IUnityContainer UnityContainer { get; set; }

        IWidgetRepository WidgetRepository => UnityContainer.Resolve<IWidgetRepository>();
        IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();
        IAddOnRepository AddOnRepository => UnityContainer.Resolve<IAddOnRepository>();
        IWindowService WindowService => UnityContainer.Resolve<IWindowService>();
        IApplicationService ApplicationService => UnityContainer.Resolve<IApplicationService>();
        public void NotifyShutdown(string extensionIdentifier)
        {
            try
            {
                // A malformed identifier makes the Guid constructor throw, which the catch below
                // logs like any repository failure.
                WidgetRepository.GetQuery<IExtensionInstanceQuery>().DeleteInstance(new Guid(extensionIdentifier));
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(LauncherFunctions), nameof(NotifyShutdown), e, false);

            }
        }

        public void ChangeSkinWindow(string extensionIdentifier)
        {
            try
            {
                var instance = WidgetRepository.GetQuery<IExtensionInstanceQuery>().FindInstance(new Guid(extensionIdentifier));
                // If no instance is found, the null-conditional reads give null, so these lookups
                // do not throw and the window receives null skin data.
                var skinCatalog = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == instance?.SkinCatalogId);
                var widgetCatalog = AddOnRepository.GetExtensionCatalogs<IWidgetExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == instance?.WidgetCatalogId);
                WindowService.ShowSkinSettingsWindow(extensionIdentifier, widgetCatalog, skinCatalog, instance?.SkinData);
            }
            catch (Exception e)
            {
                ErrorLogService.LogException(nameof(LauncherFunctions), nameof(ChangeSkinWindow), e, false);

            }
        }

        public void ShowMainWindow()
        {

            // Invoke runs the call on the application's UI thread and waits for it; unlike the
            // other methods, any exception here reaches the caller.
            UnityContainer.Resolve<App>().Dispatcher.Invoke(() =>
            {
                ApplicationService.ShowMainWindow();
            });
        }
    }
}
