using WindowsWidgets.Standard.Core.ViewModels.Pages.Core;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;

namespace WindowsWidgets.WPF.Core
{
    /// <summary>
    /// Wraps the main page view model for the navigation shell. Set raises a change notification
    /// when the reference is replaced.
    /// </summary>
    public class CoreViewModel : AcrylicNavigationViewModelBase
    {
        private MainViewModel mainViewModel;

        /// <summary>
        /// The main view model is passed in by the caller and stored through the property, so it
        /// goes through the same setter as any later change.
        /// </summary>
        public CoreViewModel(MainViewModel mainViewModel)
        {
            MainViewModel = mainViewModel;
        }

        /// <summary>
        /// Gets or sets the view model for the main page of the app
        /// </summary>
        public MainViewModel MainViewModel { get => mainViewModel; set => Set(ref mainViewModel, value); }
    }
}
