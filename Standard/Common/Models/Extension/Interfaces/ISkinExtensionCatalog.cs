/*
 * Marks a catalog entry as a skin; it adds no members.
 */
namespace WindowsWidgets.Standard.Common.Models.Extension.Interfaces
{
    public interface ISkinExtensionCatalog : ICoreExtensionCatalog
    {
    }
}
