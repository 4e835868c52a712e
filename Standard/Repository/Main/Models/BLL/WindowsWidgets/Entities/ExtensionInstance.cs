using System;

namespace WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities
{
    /// <summary>
    /// A placed widget: which widget, with which skin, and the data of both.
    /// </summary>
    public class ExtensionInstance
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string WidgetCatalogId { get; set; }

        public string SkinCatalogId { get; set; }

        public string WidgetData { get; set; }

        public string SkinData { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}
