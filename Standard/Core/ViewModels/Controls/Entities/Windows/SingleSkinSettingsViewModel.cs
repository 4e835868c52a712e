using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;

namespace WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Windows
{
    /// <summary>
    /// The skin settings of one widget: which installed skin it wears and the skin data.
    /// </summary>
    public class SingleSkinSettingsViewModel : ViewModelBase
    {
        #region Constructor

        public SingleSkinSettingsViewModel(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
            ApplyCommand = new RelayCommand(() => CommandApplySkin?.Invoke(true), () => SelectedSkinExtensionCatalog != null);
            CancelCommand = new RelayCommand(() => CommandApplySkin?.Invoke(false));
        }

        #endregion

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        private IAddOnRepository AddOnRepository => UnityContainer.Resolve<IAddOnRepository>();

        #endregion

        #region Private Fields

        private ISkinExtensionCatalog selectedSkinExtensionCatalog;
        private ICoreExtensionCatalog coreExtensionCatalog;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raised by the apply (true) and cancel (false) commands.
        /// </summary>
        public event Action<bool> CommandApplySkin;

        /// <summary>
        /// Gets the installed skins to pick from.
        /// </summary>
        public List<ISkinExtensionCatalog> SkinExtensionCatalogs => AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().ToList();

        /// <summary>
        /// Gets or sets the skin to apply; apply is possible only once one is picked.
        /// </summary>
        public ISkinExtensionCatalog SelectedSkinExtensionCatalog
        {
            get => selectedSkinExtensionCatalog;
            set
            {
                if (Set(ref selectedSkinExtensionCatalog, value))
                {
                    ApplyCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the catalog of the widget whose skin is edited.
        /// </summary>
        public ICoreExtensionCatalog CoreExtensionCatalog { get => coreExtensionCatalog; set => Set(ref coreExtensionCatalog, value); }

        public ResourceColorChooserViewModel ResourceColorChooserViewModel { get; } = new ResourceColorChooserViewModel();

        public RelayCommand ApplyCommand { get; }

        public RelayCommand CancelCommand { get; }

        #endregion
    }
}
