using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ExtensionHosting.Models.IPC.Interfaces;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Extension
{
    /// <summary>
    /// Starts each widget as its own process and drives it over IPC. A widget serves
    /// IWidgetFunctions on the endpoint named by its instance id.
    /// </summary>
    public class ExtensionController : IExtensionController
    {
        #region Fields

        /// <summary>
        /// How long a call to a widget may take, in milliseconds.
        /// </summary>
        private const int WidgetCallTimeout = 5000;

        #endregion Fields

        #region Constructor

        public ExtensionController(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Private Properties

        private IAddOnRepository AddOnRepository => UnityContainer.Resolve<IAddOnRepository>();

        private IClientIPCCaller<IWidgetFunctions> WidgetCaller => UnityContainer.Resolve<IClientIPCCaller<IWidgetFunctions>>();

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Starts the widget's executable with the instance id, widget data, skin file, skin data
        /// and user-launched flag as arguments. Throws when the widget's add-on is not loaded or
        /// the process cannot start.
        /// </summary>
        public void LaunchWidget(Guid extensionIdentifier, ISkinExtensionCatalog skinExtensionCatalog, IWidgetExtensionCatalog widgetExtensionCatalog, string skinData, string widgetData, bool isUserLaunched)
        {
            var widgetFolder = GetAddOnFolder(widgetExtensionCatalog) ?? throw new InvalidOperationException($"The add-on of {widgetExtensionCatalog.DisplayName} is not loaded.");
            var startInfo = new ProcessStartInfo(Path.Combine(widgetFolder, widgetExtensionCatalog.FileName))
            {
                WorkingDirectory = widgetFolder,
                UseShellExecute = false
            };
            startInfo.ArgumentList.Add(extensionIdentifier.ToString());
            startInfo.ArgumentList.Add(widgetData ?? string.Empty);
            startInfo.ArgumentList.Add(GetSkinFile(skinExtensionCatalog));
            startInfo.ArgumentList.Add(skinData ?? string.Empty);
            startInfo.ArgumentList.Add(isUserLaunched.ToString());
            Process.Start(startInfo);
        }

        public Task ApplySkin(Guid extensionIdentifier, ISkinExtensionCatalog skinExtensionCatalog, string skinData)
        {
            var skinFile = GetSkinFile(skinExtensionCatalog);
            return WidgetCaller.ExecuteAsync(x => x.ApplySkin(skinFile, skinData), extensionIdentifier.ToString(), WidgetCallTimeout);
        }

        public Task SetWindowPosition(Guid extensionIdentifier, int left, int top)
            => WidgetCaller.ExecuteAsync(x => x.SetWindowPosition(left, top), extensionIdentifier.ToString(), WidgetCallTimeout);

        public Task SetWindowTopMost(Guid extensionIdentifier, bool topMost)
            => WidgetCaller.ExecuteAsync(x => x.SetWindowTopMost(topMost), extensionIdentifier.ToString(), WidgetCallTimeout);

        public Task SetWindowForeground(Guid extensionIdentifier)
            => WidgetCaller.ExecuteAsync(x => x.SetWindowForeground(), extensionIdentifier.ToString(), WidgetCallTimeout);

        public Task<string> GetSaveableData(Guid extensionIdentifier)
            => WidgetCaller.ExecuteAsync(x => x.GetSaveableData(), extensionIdentifier.ToString(), WidgetCallTimeout);

        public Task ExitWidget(Guid extensionIdentifier)
            => WidgetCaller.ExecuteAsync(x => x.Exit(), extensionIdentifier.ToString(), WidgetCallTimeout);

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The framework folder of the add-on whose catalog holds the entry, or null.
        /// </summary>
        private string GetAddOnFolder(ICoreExtensionCatalog catalog)
            => AddOnRepository.AddOns.FirstOrDefault(addOn => addOn.Extensions.Contains(catalog))?.NetCoreExtensionFolder;

        /// <summary>
        /// The full path of the skin's file; empty when there is no skin or its add-on is gone.
        /// </summary>
        private string GetSkinFile(ISkinExtensionCatalog skinExtensionCatalog)
        {
            var skinFolder = skinExtensionCatalog is null ? null : GetAddOnFolder(skinExtensionCatalog);
            return skinFolder is null ? string.Empty : Path.Combine(skinFolder, skinExtensionCatalog.FileName);
        }

        #endregion Private Methods
    }
}
