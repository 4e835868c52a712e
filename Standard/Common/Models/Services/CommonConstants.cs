using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace WindowsWidgets.Standard.Common.Models.Services
{
    /// <summary>
    /// Plain settable values, filled in by the application at startup.
    /// </summary>
    public class CommonConstants : ICommonConstants
    {
        public bool IsBetaRelease { get; set; }

        public string LogDisplayName { get; set; }

        public string ExtensionVersion { get; set; }

        public string CommonHostEndpoint { get; set; }

        public string[] TrustedPackageFamilyNames { get; set; }

        public string[] SupportedNetVersions { get; set; }
    }
}
