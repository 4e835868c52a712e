/*
 * Implements ISaveRepository by reading the package version from IEnvironmentConstants, resolved
 * from the Unity container passed to the constructor.
 */
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;

namespace WindowsWidgets.Standard.Core.Models.Repository.Core
{
    public class SaveRepository : ISaveRepository
    {
        #region Constructor

        public SaveRepository(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        /// <summary>
        /// Resolved again on every read and not cached, so the value comes from whatever
        /// registration the container holds at that moment.
        /// </summary>
        public string Version => UnityContainer.Resolve<IEnvironmentConstants>().PackageVersion;
    }
}
