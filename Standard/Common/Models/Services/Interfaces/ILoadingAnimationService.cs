/*
 * An interface with no members, implemented by LoadingAnimationService.
 */
namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    public interface ILoadingAnimationService
    {
    }
}
