/*
 * Keeps the Unity container, the internal extension path and the shadow copy path passed to its
 * constructor, as an IInternalExtensionService. GetInternalAddOn returns null on every call.
 */
using Unity;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class InternalExtensionService : IInternalExtensionService
    {
        #region Properties
        private IUnityContainer UnityContainer { get; set; }
        private string InternalExtensionPath { get; set; }
        private string ShadowCopyPath { get; set; }
        #endregion
        public InternalExtensionService(IUnityContainer unityContainer, string internalExtensionPath, string shadowCopyPath)
        {
            UnityContainer = unityContainer;
            InternalExtensionPath = internalExtensionPath;
            ShadowCopyPath = shadowCopyPath;
        }
        /// <summary>
        /// Always returns null; none of the stored container or paths are read here.
        /// </summary>
        public IAddOn GetInternalAddOn()
        {
            return null;
        }
    }
}
