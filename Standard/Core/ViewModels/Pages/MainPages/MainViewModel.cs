/*
 * Backs the main window. It shows widget and skin catalogs and installed add-ons read from the
 * add-on repository, the store's add-ons, and the settings held by IApplicationSettings. The
 * dialog service fills a dialog overlay through the DialogOpened callback. Every service is
 * resolved from the Unity container on each use. A "LoadAddOns()" string on the default messenger
 * raises change notifications for the computed lists and reloads the store add-ons. Commands route
 * to the save service, the extension repository, the add-on manager and the application service.
 * The async handlers catch and log failures rather than letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using Windows.Services.Store;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Pages.Core;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

namespace WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages
{
    /// <summary>
    /// The main window: widgets to launch, skins to apply, installed add-ons, store add-ons, the
    /// settings with the application actions, and the dialog that the dialog service opens.
    /// </summary>
    public class MainViewModel : AcrylicNavigationViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Touches neither WPF nor WinRT: the lists are read when bound and refreshed on the
        /// "LoadAddOns()" message, which also loads the store add-ons.
        /// </summary>
        public MainViewModel(IUnityContainer unityContainer)
        {
            // Stored first because every service property resolves through it; the DialogOpened
            // assignment below would fail on a null container otherwise.
            UnityContainer = unityContainer;

            // The bound item arrives as the command parameter, and each handler reads its members
            // directly, so it expects a non-null item.
            LaunchWidgetCommand = new RelayCommand<IWidgetExtensionCatalog>(LaunchWidget);
            ApplySkinCommand = new RelayCommand<ISkinExtensionCatalog>(ApplySkin);
            RemoveAddOnCommand = new RelayCommand<IAddOn>(RemoveAddOn);
            PurchaseCommand = new RelayCommand<StoreProduct>(Purchase);
            // Confirm and cancel share CloseDialog and differ only in the result flag handed to
            // the dialog service.
            ConfirmDialogCommand = new RelayCommand(() => CloseDialog(true));
            CancelDialogCommand = new RelayCommand(() => CloseDialog(false));
            // These three commands act on every running widget at once; the position (0, 0) puts
            // each widget window at the screen's top-left corner.
            BringWidgetsToFrontCommand = new RelayCommand(() => ExtensionRepository.SetAllWindowForeground());
            MoveWidgetsToTopLeftCommand = new RelayCommand(() => ExtensionRepository.SetAllWindowPosition(0, 0));
            CloseAllWidgetsCommand = new RelayCommand(() => ExtensionRepository.CloseAll());
            // Restart and exit share ExitApplication; the flag chooses restart over shutdown after
            // the same save-and-exit steps.
            RestartCommand = new RelayCommand(() => ExitApplication(true));
            ExitCommand = new RelayCommand(() => ExitApplication(false));

            // The dialog service reports an opened dialog through this callback, which is assigned
            // with = rather than added to.
            DialogService.DialogOpened = OpenDialog;

            // This instance is the recipient for every string message on the default messenger.
            // Only the exact text "LoadAddOns()" triggers work, and any other string is ignored.
            Messenger.Default.Register<string>(this, message =>
            {
                if (message == "LoadAddOns()")
                {
                    LoadAddOns();
                }
            });
        }

        #endregion

        #region Property Injection

        /// <summary>
        /// This is the only dependency held; each service below is looked up again on every access.
        /// </summary>
        private IUnityContainer UnityContainer { get; set; }

        private IDialogService DialogService => UnityContainer.Resolve<IDialogService>();

        private IStoreService StoreService => UnityContainer.Resolve<IStoreService>();

        private ISaveService SaveService => UnityContainer.Resolve<ISaveService>();

        private IAddOnRepository AddOnRepository => UnityContainer.Resolve<IAddOnRepository>();

        private IExtensionRepository ExtensionRepository => UnityContainer.Resolve<IExtensionRepository>();

        private IAppAddOnManager AppAddOnManager => UnityContainer.Resolve<IAppAddOnManager>();

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        private IApplicationSettings ApplicationSettings => UnityContainer.Resolve<IApplicationSettings>();

        private IApplicationService ApplicationService => UnityContainer.Resolve<IApplicationService>();

        #endregion

        #region Private Fields

        /// <summary>
        /// Starts as an empty list, so the store view binds to a list before LoadAddOns has run
        /// once.
        /// </summary>
        private List<StoreProduct> storeAddOns = new List<StoreProduct>();
        private bool isDialogVisible;
        private string dialogTitle;
        private IFullDialogControlViewModel dialogContent;
        private string confirmButtonText;
        private string cancelButtonText;
        private bool isCancelButtonVisible;

        #endregion

        #region Pages

        /// <summary>
        /// Rebuilt from the repository on every read. Bindings read it again only when LoadAddOns
        /// raises its name.
        /// </summary>
        public List<IWidgetExtensionCatalog> WidgetCatalogs => AddOnRepository.GetExtensionCatalogs<IWidgetExtensionCatalog>().ToList();

        public List<ISkinExtensionCatalog> SkinCatalogs => AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().ToList();

        /// <summary>
        /// Hands out the repository's own collection, so its add and remove notifications reach the
        /// view directly. Because the repository's property is settable, LoadAddOns also raises
        /// this name to rebind a replaced collection.
        /// </summary>
        public ObservableCollection<IAddOn> AddOns => AddOnRepository.AddOns;

        /// <summary>
        /// Gets the add-ons the store offers for this app, shown with their title and price.
        /// </summary>
        public List<StoreProduct> StoreAddOns { get => storeAddOns; private set => Set(ref storeAddOns, value); }

        public RelayCommand<IWidgetExtensionCatalog> LaunchWidgetCommand { get; }

        public RelayCommand<ISkinExtensionCatalog> ApplySkinCommand { get; }

        public RelayCommand<IAddOn> RemoveAddOnCommand { get; }

        public RelayCommand<StoreProduct> PurchaseCommand { get; }

        #endregion

        #region Settings

        /// <summary>
        /// These pass straight through to IApplicationSettings and raise no PropertyChanged here.
        /// </summary>
        public bool LaunchOnStartup { get => ApplicationSettings.LaunchOnStartup; set => ApplicationSettings.LaunchOnStartup = value; }

        public bool WidgetsOnTop { get => ApplicationSettings.WidgetsOnTop; set => ApplicationSettings.WidgetsOnTop = value; }

        public bool IsDeveloperMode { get => ApplicationSettings.IsDeveloperMode; set => ApplicationSettings.IsDeveloperMode = value; }

        public RelayCommand BringWidgetsToFrontCommand { get; }

        public RelayCommand MoveWidgetsToTopLeftCommand { get; }

        public RelayCommand CloseAllWidgetsCommand { get; }

        public RelayCommand RestartCommand { get; }

        public RelayCommand ExitCommand { get; }

        #endregion

        #region Dialog

        /// <summary>
        /// Gets whether the dialog overlay shows; it follows the dialog this view model opened.
        /// </summary>
        public bool IsDialogVisible { get => isDialogVisible; private set => Set(ref isDialogVisible, value); }

        public string DialogTitle { get => dialogTitle; private set => Set(ref dialogTitle, value); }

        public IFullDialogControlViewModel DialogContent { get => dialogContent; private set => Set(ref dialogContent, value); }

        public string ConfirmButtonText { get => confirmButtonText; private set => Set(ref confirmButtonText, value); }

        public string CancelButtonText { get => cancelButtonText; private set => Set(ref cancelButtonText, value); }

        public bool IsCancelButtonVisible { get => isCancelButtonVisible; private set => Set(ref isCancelButtonVisible, value); }

        public RelayCommand ConfirmDialogCommand { get; }

        public RelayCommand CancelDialogCommand { get; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Launches through the save service with a new instance that carries only the widget
        /// catalog id. Id gets a fresh Guid, IsEnabled starts true, and the skin id and both data
        /// strings stay null.
        /// </summary>
        private void LaunchWidget(IWidgetExtensionCatalog catalog)
            => SaveService.LoadSingle(new ExtensionInstance { WidgetCatalogId = catalog.GuidIdentifier });

        /// <summary>
        /// Applies the chosen skin to all running widgets, using the repository's default skin
        /// data.
        /// </summary>
        private void ApplySkin(ISkinExtensionCatalog skin)
            => ExtensionRepository.ApplyAllSkin(skin.GuidIdentifier);

        /// <summary>
        /// Nothing awaits an async void handler, so this try/catch is the only place an exception
        /// from RemoveAddOn is observed.
        /// </summary>
        private async void RemoveAddOn(IAddOn addOn)
        {
            try
            {
                // The lists refresh on the "LoadAddOns()" message once the package is gone.
                await AppAddOnManager.RemoveAddOn(addOn);
            }
            catch (Exception ex)
            {
                ErrorLogService.LogException("MainViewModel", "RemoveAddOn", ex);
            }
        }

        /// <summary>
        /// Only the product's in-app offer token is passed to the store service.
        /// </summary>
        private void Purchase(StoreProduct product)
            => StoreService.Purchase(product.InAppOfferToken);

        /// <summary>
        /// Saves the widgets' data and exits them first: their records stay, so they start again
        /// at the next start.
        /// </summary>
        private async void ExitApplication(bool isRestart)
        {
            try
            {
                // Saving runs before ExitAll, so the data is stored while the widgets still run.
                // The two steps are awaited in sequence, and a failure in either skips the restart
                // or shutdown.
                await SaveService.ExecuteSave();
                await ExtensionRepository.ExitAll();
                if (isRestart)
                {
                    // Restart is a plain call, while shutdown below is awaited.
                    ApplicationService.RestartApplication();
                }
                else
                {
                    await ApplicationService.ShutdownApplication();
                }
            }
            catch (Exception ex)
            {
                // The logged method name separates restart failures from shutdown failures.
                ErrorLogService.LogException("MainViewModel", isRestart ? "RestartApplication" : "ShutdownApplication", ex);
            }
        }

        private async void LoadAddOns()
        {
            // The three lists are computed on read, so raising their names is what makes bindings
            // fetch fresh data.
            RaisePropertyChanged(nameof(WidgetCatalogs));
            RaisePropertyChanged(nameof(SkinCatalogs));
            RaisePropertyChanged(nameof(AddOns));

            try
            {
                // A null result from the store becomes an empty list. If the call throws, the
                // previous list stays and the error is logged.
                StoreAddOns = (await StoreService.GetStoreAddOns())?.ToList() ?? new List<StoreProduct>();
            }
            catch (Exception ex)
            {
                ErrorLogService.LogException("MainViewModel", "LoadAddOns", ex);
            }
        }

        /// <summary>
        /// The dialog service's DialogOpened: shows the title, the content and the buttons.
        /// </summary>
        private void OpenDialog(string title, string pageName, IFullDialogControlViewModel content, MessageButton messageButton)
        {
            DialogTitle = title;
            DialogContent = content;
            // Maps the button set to labels. Okay shows one Okay button, YesNo shows Yes and No,
            // OkayCancel shows Okay and Cancel, None still shows a Close button, and any other
            // value falls back to OK.
            switch (messageButton)
            {
                case MessageButton.Okay:
                    SetButtons("Okay", null);
                    break;
                case MessageButton.YesNo:
                    SetButtons("Yes", "No");
                    break;
                case MessageButton.OkayCancel:
                    SetButtons("Okay", "Cancel");
                    break;
                case MessageButton.None:
                    SetButtons("Close", null);
                    break;
                default:
                    SetButtons("OK", null);
                    break;
            }
            // Set last, so the overlay appears with its title, content and buttons already in
            // place.
            IsDialogVisible = true;
        }

        private void SetButtons(string confirmText, string cancelText)
        {
            ConfirmButtonText = confirmText;
            CancelButtonText = cancelText;
            // A null cancel label hides the second button. For example, YesNo passes "No", which
            // makes it visible.
            IsCancelButtonVisible = cancelText != null;
        }

        /// <summary>
        /// Hides the overlay before the result is set, so a dialog that the awaiting caller opens
        /// at once stays shown.
        /// </summary>
        private void CloseDialog(bool isConfirmed)
        {
            IsDialogVisible = false;
            DialogService.CloseDialog(isConfirmed);
        }

        #endregion
    }
}
