/*
 * Implements ILoadingAnimationService with no members of its own.
 */
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.Services
{
    public class LoadingAnimationService : ILoadingAnimationService
    {
    }
}
