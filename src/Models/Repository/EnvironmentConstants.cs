using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

using Unity;

namespace WindowsWidgets.WPF.Core.Models.Repository
{
    /// <summary>
    /// Holds environment values for the running package as plain settable properties; nothing here
    /// fills them, so they stay null until something assigns them after construction.
    /// </summary>
    public class EnvironmentConstants : IEnvironmentConstants
    {
        #region Constructor

        /// <summary>
        /// The container is stored but no property reads it; every value comes from its setter.
        /// </summary>
        public EnvironmentConstants(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Public Properties

        /// <summary>
        /// Path where the assemblies are loaded into.
        /// </summary>
        public string ShadowCopyPath { get; set; }

        /// <summary>
        /// Root path of the extensions.
        /// </summary>
        public string InternalExtensionPath { get; set; }

        /// <summary>
        /// The add-on contract string.
        /// </summary>
        public string AddOnContractName { get; set; }

        /// <summary>
        /// Package version.
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// Package family name registered to the Windows Store.
        /// </summary>
        public string PackageFamilyName { get; set; }

        #endregion Public Properties
    }
}
