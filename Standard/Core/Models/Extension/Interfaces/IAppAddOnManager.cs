using System;
using System.Threading.Tasks;

namespace WindowsWidgets.Standard.Core.Models.Extension.Interfaces
{
    /// <summary>
    /// Finds the installed add-ons and follows their package events.
    /// </summary>
    public interface IAppAddOnManager
    {
        event Action OnAddOnLoadComplete;

        void InitializeAndEquipAddOnsAsync(object _dispatcher);

        Task<bool> RemoveAddOn(IAddOn addOn);
    }
}
