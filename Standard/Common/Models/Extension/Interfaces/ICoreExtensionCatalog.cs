namespace WindowsWidgets.Standard.Common.Models.Extension.Interfaces
{
    /// <summary>
    /// An entry of an add-on's catalog: one widget or one skin.
    /// </summary>
    public interface ICoreExtensionCatalog
    {
        string GuidIdentifier { get; }

        string DisplayName { get; }

        string Version { get; }

        /// <summary>
        /// Set when the catalog is loaded, from the package that holds it.
        /// </summary>
        string PackageFamilyName { get; set; }

        /// <summary>
        /// The file in the add-on's framework folder: a widget's executable or a skin's file.
        /// </summary>
        string FileName { get; }
    }
}
