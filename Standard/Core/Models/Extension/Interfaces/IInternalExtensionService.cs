/*
 * Contract with one method, GetInternalAddOn, which returns a single IAddOn.
 */
namespace WindowsWidgets.Standard.Core.Models.Extension.Interfaces
{
    public interface IInternalExtensionService
    {
        IAddOn GetInternalAddOn();
    }
}
