using System;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

namespace WindowsWidgets.Standard.Core.Models.Repository.Core
{
    /// <summary>
    /// One launch check and the message it gives when it fails.
    /// </summary>
    public class ValidationInput
    {
        public Func<ExtensionInstance, ISkinExtensionCatalog, IWidgetExtensionCatalog, bool> IsValidCondition { get; set; }

        public Func<IWidgetExtensionCatalog, string> ErrorMsg { get; set; }
    }
}
