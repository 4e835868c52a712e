/*
 * Exposes user settings as booleans backed by the application Settings store. Each getter reads
 * its key as text and converts it with ToBool. Each setter writes the value and saves at once,
 * then applies a side effect where there is one: the startup task, window topmost state or a
 * developer-mode message.
 */
using GalaSoft.MvvmLight.Messaging;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Common.Utilities.Extensions;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.WPF.Core.Properties;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class ApplicationSettings : IApplicationSettings
    {
        public ApplicationSettings(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        private IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Both services are resolved from the container on each access, not at construction.
        /// </summary>
        private IApplicationService ApplicationService => UnityContainer.Resolve<IApplicationService>();
        private IExtensionRepository ExtensionRepository => UnityContainer.Resolve<IExtensionRepository>();

        public bool LaunchOnStartup
        {
            get => Settings.Default["LaunchOnStartup"].ToString().ToBool();
            set
            {
                Settings.Default["LaunchOnStartup"] = value;
                Settings.Default.Save();
                // Runs after the save, so the stored value is kept even if enabling the startup
                // task is refused.
                ApplicationService.ToggleStartup(value);
            }
        }
        public bool WidgetsOnTop
        {
            get => Settings.Default["WidgetsOnTop"].ToString().ToBool();
            set
            {
                Settings.Default["WidgetsOnTop"] = value;
                Settings.Default.Save();
                ExtensionRepository.SetAllWindowTopMost(value);
            }
        }
        public bool IsFirstRun
        {
            get => Settings.Default["IsFirstRun"].ToString().ToBool();
            set
            {
                Settings.Default["IsFirstRun"] = value;
                Settings.Default.Save();
            }
        }
        public bool IsDeveloperMode
        {
            get => Settings.Default["IsDeveloperMode"].ToString().ToBool();
            set
            {
                Settings.Default["IsDeveloperMode"] = value;
                Settings.Default.Save();
                // Subscribers to plain string messages receive "DeveloperModeOn()" or
                // "DeveloperModeOff()" and must match these exact texts.
                if (value)
                    Messenger.Default.Send("DeveloperModeOn()");
                else
                    Messenger.Default.Send("DeveloperModeOff()");
            }
        }
    }
}
