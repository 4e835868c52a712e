using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;
using WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs;
using WindowsWidgets.Tests.Support;
using Xunit;

namespace WindowsWidgets.Tests.Views
{
    /// <summary>
    /// The change log and message dialogs, shown and closed through the MainViewModel.
    /// </summary>
    public class ChangeLogTests : IDisposable
    {
        private readonly LauncherContainer launcher = new LauncherContainer();
        private readonly MainViewModel main;

        public ChangeLogTests()
        {
            // Resolving the main view model sets the dialog service's DialogOpened.
            main = launcher.Container.Resolve<MainViewModel>();
        }

        private INotificationService Notifications => launcher.Container.Resolve<INotificationService>();

        private IDialogService Dialogs => launcher.Container.Resolve<IDialogService>();

        private string SeenVersion => launcher.Settings.GetSettingValue("SeenChangeLogVersion");

        [Fact]
        public async Task ChangeLogShowsOnceAndIsSeenAfterItCloses()
        {
            // Not awaited yet: the dialog is already open when the call returns, as the assertions
            // below show.
            Task shown = Notifications.CheckSeenChangeLog();

            Assert.IsType<ChangeLogDialogViewModel>(main.DialogContent);
            Assert.True(main.IsDialogVisible);
            Assert.Equal("Close", main.ConfirmButtonText);
            Assert.False(main.IsCancelButtonVisible);
            // The setting is unchanged while the dialog is still open.
            Assert.Equal("3.3.39.0", SeenVersion);

            main.ConfirmDialogCommand.Execute(null);
            await shown.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.False(main.IsDialogVisible);
            // Closing the dialog stores the package version as seen.
            Assert.Equal("3.4.0", SeenVersion);

            Task again = Notifications.CheckSeenChangeLog();
            // The version is now seen, so the call completes at once without opening a dialog.
            Assert.True(again.IsCompleted);
            Assert.False(Dialogs.IsDialogVisible);
        }

        [Fact]
        public async Task ChangeLogWaitsWhileAnotherDialogIsOpen()
        {
            Task<bool> message = Dialogs.ShowMessageAsync("Title", "Text", MessageButton.OK);

            // While a message is open, the check completes at once and does not replace it, and
            // the setting stays as it was.
            Assert.True(Notifications.CheckSeenChangeLog().IsCompleted);
            Assert.IsType<MessageDialogViewModel>(main.DialogContent);
            Assert.Equal("3.3.39.0", SeenVersion);

            main.ConfirmDialogCommand.Execute(null);
            Assert.True(await message.WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ShowMessageAsyncGivesTheUsersChoice(bool confirm)
        {
            Task<bool> choice = Dialogs.ShowMessageAsync("Review", "Do you like it?", MessageButton.YesNo);

            Assert.Equal("Review", main.DialogTitle);
            Assert.Equal("Do you like it?", Assert.IsType<MessageDialogViewModel>(main.DialogContent).MessageText);
            // MessageButton.YesNo labels the buttons Yes and No.
            Assert.Equal(("Yes", "No"), (main.ConfirmButtonText, main.CancelButtonText));

            (confirm ? main.ConfirmDialogCommand : main.CancelDialogCommand).Execute(null);

            // Confirm gives true and cancel gives false.
            Assert.Equal(confirm, await choice.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.False(Dialogs.IsDialogVisible);
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(main);
            launcher.Dispose();
        }
    }
}
