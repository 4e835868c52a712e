using GalaSoft.MvvmLight;

namespace WindowsWidgets.Standard.Core.ViewModels.Pages.Core
{
    /// <summary>
    /// Base of the view models shown in the navigation shell: change notification comes from
    /// ViewModelBase.
    /// </summary>
    public abstract class AcrylicNavigationViewModelBase : ViewModelBase
    {
    }
}
