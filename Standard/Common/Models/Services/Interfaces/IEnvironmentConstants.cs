namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Values of the running package and of its install.
    /// </summary>
    public interface IEnvironmentConstants
    {
        string ShadowCopyPath { get; }

        string AddOnContractName { get; }

        string PackageVersion { get; }

        string PackageFamilyName { get; }
    }
}
