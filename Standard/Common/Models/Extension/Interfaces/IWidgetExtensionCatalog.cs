namespace WindowsWidgets.Standard.Common.Models.Extension.Interfaces
{
    public interface IWidgetExtensionCatalog : ICoreExtensionCatalog
    {
        /// <summary>
        /// How many instances of the widget may exist at once.
        /// </summary>
        int MaximumInstances { get; }
    }
}
