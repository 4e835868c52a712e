/*
 * Shows modal dialogs and lets callers await the user's answer. A show call sets IsDialogVisible,
 * creates a fresh TaskCompletionSource and hands title, page name, view model and buttons to
 * DialogOpened, which the view must assign beforehand. The returned task completes only when
 * CloseDialog passes the confirmation result. Only the latest dialog's source is kept, so
 * CloseDialog completes just that one.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Unity;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Dialog;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class DialogService : ViewModelBase, IDialogService
    {
        public DialogService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        private IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Invoked without a null check, so it must be set before any dialog is shown.
        /// </summary>
        public Action<string, string, IFullDialogControlViewModel, MessageButton> DialogOpened { get; set; }

        private bool isDialogVisible;
        public bool IsDialogVisible
        {
            get => isDialogVisible;
            set => Set(() => IsDialogVisible, ref isDialogVisible, value);
        }

        //TaskCompletionSource allows us to create a "promise"
        private TaskCompletionSource<bool> clickWaitTask;

        public void CloseDialog(bool isConfirmed)
        {
            IsDialogVisible = false;
            // TrySetResult makes a repeated close harmless; before any dialog has been shown, only
            // the visibility changes.
            clickWaitTask?.TrySetResult(isConfirmed);
        }

        public async void ShowMessage(string title, string message, MessageButton messageButton = MessageButton.OK)
        {
            await ShowMessageAsync(title, message, messageButton);
        }


        public async Task<bool> ShowMessageAsync(string title, string message, MessageButton messageButton)
        {
            IsDialogVisible = true;

            clickWaitTask = new TaskCompletionSource<bool>();

            var messageDialogViewModel = UnityContainer.Resolve<MessageDialogViewModel>();
            messageDialogViewModel.MessageText = message;

            // Message dialogs always use the page name "MessageDialogUserControl", with the text
            // carried by a view model resolved from the container.
            DialogOpened(title, "MessageDialogUserControl", messageDialogViewModel, messageButton);
            return await clickWaitTask.Task;
        }

        public async Task<bool> ShowCustomDialogAsync(string pageName, IFullDialogControlViewModel controlViewModel, MessageButton messageButton)
        {
            // Passes an empty title to the full overload.
            return await ShowCustomDialogAsync(string.Empty, pageName, controlViewModel, messageButton);
        }

        public async Task<bool> ShowCustomDialogAsync(string title, string pageName, IFullDialogControlViewModel controlViewModel, MessageButton messageButton)
        {
            IsDialogVisible = true;

            clickWaitTask = new TaskCompletionSource<bool>();

            DialogOpened(title, pageName, controlViewModel, messageButton);
            return await clickWaitTask.Task;
        }

    }
}
