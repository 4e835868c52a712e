/*
 * Decides when to show a change-log dialog and a review prompt, reading and writing key/value
 * settings to remember what the user has already seen. Each dependency is resolved from the Unity
 * container every time its property is read, not stored. CheckSeenChangeLog and CheckReview both
 * do nothing while a dialog is already visible. They write the new setting only after the dialog
 * flow finishes, and they log any exception instead of rethrowing it. ReviewPrompt runs the
 * question sequence and returns the next prompt time, which CheckReview stores.
 */
using Unity;
using System.Threading.Tasks;
using System;
using WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs;
using WindowsWidgets.Standard.Common.Utilities.Extensions;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Core.Models.Services.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class NotificationService : INotificationService
    {
        public NotificationService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #region Private Properties
        /// <summary>
        /// The only stored dependency; every property below resolves through it on each access.
        /// </summary>
        private IUnityContainer UnityContainer { get; set; }

        private IKeyValueSettingQuery KeyValueSettingQuery => UnityContainer
            .Resolve<IWidgetRepository>()
            .GetQuery<IKeyValueSettingQuery>();

        private IErrorLogService ErrorLogService => UnityContainer
            .Resolve<IErrorLogService>();

        private IDialogService DialogService => UnityContainer
            .Resolve<IDialogService>();

        private IStoreService StoreService => UnityContainer
            .Resolve<IStoreService>();

        private IEnvironmentConstants EnvironmentConstants => UnityContainer
            .Resolve<IEnvironmentConstants>();

        private IApplicationService ApplicationService => UnityContainer
            .Resolve<IApplicationService>();

        #endregion

        #region Public Method

        public async Task CheckSeenChangeLog()
        {
            try
            {
                // The dialog appears only when the stored value equals this exact string; any
                // other value, including the one written below, skips it.
                if (!DialogService.IsDialogVisible && KeyValueSettingQuery.GetSettingValue("SeenChangeLogVersion") == "3.3.39.0")
                {

                    var viewModel = UnityContainer
                        .Resolve<ChangeLogDialogViewModel>();

                    await DialogService.ShowCustomDialogAsync("ChangeLogDialogUserControl", viewModel, MessageButton.None);

                    // The setting is written only after the awaited dialog returns, so an
                    // exception while showing it leaves the old value and the check runs again
                    // next time.
                    KeyValueSettingQuery.UpdateSetting("SeenChangeLogVersion", EnvironmentConstants.PackageVersion);
                }
            }
            catch (Exception ex)
            {
                ErrorLogService.LogException("Error", "NotificationService.CheckSeenChangeLog", ex);
            }
        }

        public async Task CheckReview()
        {            
            try
            {
                // The prompt is due when the stored value, converted with ToInt, is at or before
                // the current UTC time from ToEpochTime; for example, stored 1000 and now 1200
                // shows the prompt.
                if (!DialogService.IsDialogVisible && KeyValueSettingQuery.GetSettingValue("NextReviewDate").ToInt() <= DateTime.UtcNow.ToEpochTime())
                {
                    // The prompt runs through the App's Dispatcher, and awaiting the task returned
                    // by Invoke waits for the async lambda, so the setting update happens after
                    // the questions finish.
                    await UnityContainer
                    .Resolve<App>()
                    .Dispatcher
                    .Invoke(async () =>
                    {
                        var nextReviewPrompt = await ReviewPrompt();

                        KeyValueSettingQuery.UpdateSetting("NextReviewDate", nextReviewPrompt.ToString());
                    });
                }
            }
            catch (Exception ex)
            {
                ErrorLogService.LogException("Error", "NotificationService.CheckForNotifications", ex);
            }
        }

        public async Task<int> ReviewPrompt()
        {
            // This 14-day default is overwritten by every branch below, so it is never the
            // returned value.
            var nextReviewPrompt = DateTime.UtcNow.AddDays(14).ToEpochTime();
            if (await DialogService.ShowMessageAsync("", "Do you like using Widget Launcher?", MessageButton.YesNo))
            {
                if (await DialogService.ShowMessageAsync("", "Please help us out and leave a review. Your ratings helps us improve our services", MessageButton.YesNo))
                {
                    var result = await StoreService.ShowRatingReviewDialog();

                    // Choosing to rate and getting a true result from the store dialog delays the
                    // next prompt by four months; otherwise it comes back in one month.
                    nextReviewPrompt = result ? DateTime.UtcNow.AddMonths(4).ToEpochTime() : DateTime.UtcNow.AddMonths(1).ToEpochTime();
                }
                else
                {
                    nextReviewPrompt = DateTime.UtcNow.AddMonths(2).ToEpochTime();
                }
            }
            else
            {
                // The next time is computed before the apology message, so how long the message
                // stays open does not shift it.
                nextReviewPrompt = DateTime.UtcNow.AddMonths(1).ToEpochTime();
                await DialogService.ShowMessageAsync("", "We're sorry you don't like this app. Please go to the settings to send us feedback on what we can improve", MessageButton.Okay);
            }

            return nextReviewPrompt;
        }
        #endregion
    }
}
