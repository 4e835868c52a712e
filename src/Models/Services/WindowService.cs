/*
 * Opens the skin settings window on the WPF UI thread and lets the caller await whether the user
 * confirmed. Each ShowSkinSettingsWindow call makes a new completion source and records it in the
 * shared field. The view model's CommandApplySkin event completes it, applying the chosen skin
 * through the extension repository first when confirmed.
 */
using System;
using System.Threading.Tasks;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Windows;
using WindowsWidgets.WPF.Core.Views.Windows;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class WindowService : IWindowService
    {
        public WindowService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        private IUnityContainer UnityContainer { get; set; }

        private IExtensionRepository ExtensionRepository => UnityContainer.Resolve<IExtensionRepository>();

        /// <summary>
        /// The result of the latest window, which CloseDialog completes; each window's own
        /// buttons complete the result of the call that opened it.
        /// </summary>
        private TaskCompletionSource<bool> clickWaitTask;

        public Action<string, ISkinExtensionCatalog, string> DialogOpened { get; set; }

        public void CloseDialog(bool isConfirmed)
        {
            // TrySetResult leaves an already completed source unchanged instead of throwing.
            // Before the first window opens the field is null and nothing happens.
            clickWaitTask?.TrySetResult(isConfirmed);
        }

        // Skin Widget
        public async Task<bool> ShowSkinSettingsWindow(string extensionIdentifier, IWidgetExtensionCatalog widgetExtensionCatalog, ISkinExtensionCatalog skinExtensionCatalog, string skinData = "")
        {
            // The local copy lets this window's handler complete its own source after a later call
            // replaces the field.
            var windowWaitTask = clickWaitTask = new TaskCompletionSource<bool>();
            
            // Invoke runs the block synchronously on the App's dispatcher thread, which WPF needs
            // for creating and showing windows.
            UnityContainer.Resolve<App>().Dispatcher.Invoke(() =>
            {
                var window = UnityContainer.Resolve<SingleSkinSettingsWindow>();
                var viewModel = UnityContainer.Resolve<SingleSkinSettingsViewModel>();

                viewModel.SelectedSkinExtensionCatalog = skinExtensionCatalog;
                viewModel.CoreExtensionCatalog = widgetExtensionCatalog;
                viewModel.ResourceColorChooserViewModel.SkinSettings = skinData;
                viewModel.CommandApplySkin += (isConfirmed) =>
                {
                    if (isConfirmed)
                    {
                        // Reads the selection and settings in the view model at confirmation time,
                        // not the arguments passed in. If CloseDialog already completed this
                        // source, the skin is still applied but the awaited result stays as
                        // CloseDialog set it.
                        ExtensionRepository.ApplySingleSkin(extensionIdentifier, viewModel.SelectedSkinExtensionCatalog.GuidIdentifier, viewModel.ResourceColorChooserViewModel.SkinSettings);
                        windowWaitTask.TrySetResult(true);
                    }
                    else
                    {
                        windowWaitTask.TrySetResult(false);
                    }
                };


                window.DataContext = viewModel;
                // Show does not block, so Invoke returns at once and the await below does the
                // waiting.
                window.Show();

                return;
            });

            // Completes when the user confirms or cancels in this window or when CloseDialog is
            // called while it is the latest.
            return await windowWaitTask.Task;
        }
    }
}
