/*
 * Loads stored widget extension instances into the extension repository after validating each one,
 * and starts the save. ExecuteLoad runs the enabled load and then the disabled load. Each load
 * resolves a validation object from the container, inserts the instances that pass, and handles
 * the failures. Failures are shown in an error dialog for the enabled load and for a single
 * instance, but are dropped without a dialog for the disabled load. The load methods log
 * exceptions instead of rethrowing them, and ExecuteSave passes straight through to the
 * repository.
 */
using Unity;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Core;
using WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.WPF.Core.Models.Repository.Validation;
using System.Linq;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using System.Collections.Generic;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using System.Threading.Tasks;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class SaveService : ISaveService
    {
        public SaveService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #region Private Properties
        /// <summary>
        /// The only stored dependency; the repositories and services below are resolved from it on
        /// each access.
        /// </summary>
        private IUnityContainer UnityContainer { get; set; }

        private IExtensionRepository ExtensionRepository => UnityContainer
            .Resolve<IExtensionRepository>();

        private IWidgetRepository WidgetRepository => UnityContainer
            .Resolve<IWidgetRepository>();

        private IErrorLogService ErrorLogService => UnityContainer
            .Resolve<IErrorLogService>();

        private IDialogService DialogService => UnityContainer
            .Resolve<IDialogService>();

        #endregion

        #region Public Methods

        /// <summary>
        /// The enabled load runs first. Each load has its own try block, so an exception in one
        /// does not stop the other.
        /// </summary>
        public void ExecuteLoad()
        {
            LoadEnabled();
            LoadDisabled();
        }

        public void LoadEnabled()
        {
            try
            {
                var validation = UnityContainer
                    .Resolve<LoadWidgetLaunchValidation>();

                // ToList runs validation once per instance, so the insert loop and the error count
                // reuse the same results instead of validating again on each enumeration.
                var validatedOutput = WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(true).Select(p => validation.Validate(p)).ToList();
                
                // Valid instances are inserted even when others fail; for example, 5 instances
                // with 2 errors gives 3 inserts and a dialog listing the 2 failures.
                foreach (var extension in validatedOutput.Where(o => !o.IsError))
                {
                    ExtensionRepository.InsertInstance(extension);
                }

                if (validatedOutput.Count(p => p.IsError) > 0)
                {

                    var viewModel = UnityContainer
                        .Resolve<WidgetLoadErrorDialogViewModel>();

                    // Only the failed outputs go to the dialog view model.
                    viewModel.ValidatedOutputs = validatedOutput.Where(o => o.IsError).ToList();

                    DialogService.ShowCustomDialogAsync("WidgetErrorDialogUserControl", viewModel, MessageButton.OkayCancel);
                }
            }
            catch (System.Exception ex)
            {
                ErrorLogService.LogException("Error", "SaveService.LoadEnabled", ex);
            }
        }

        public void LoadDisabled()
        {
            try
            {
                var validation = UnityContainer
                    .Resolve<LoadWidgetLaunchValidation>();

                // This matches LoadEnabled but passes false to GetAll. Failed outputs are
                // discarded here with no dialog.
                var validatedOutput = WidgetRepository.GetQuery<IExtensionInstanceQuery>().GetAll(false).Select(p => validation.Validate(p)).ToList();

                foreach (var extension in validatedOutput.Where(o => !o.IsError))
                {
                    ExtensionRepository.InsertInstance(extension);
                }
            }
            catch (System.Exception ex)
            {
                ErrorLogService.LogException("Error", "SaveService.LoadDisabled", ex);
            }
        }

        public void LoadSingle(ExtensionInstance extensionInstance)
        {
            try
            {
                // A single instance uses UserWidgetLaunchValidation, not the
                // LoadWidgetLaunchValidation used by the bulk loads.
                var validation = UnityContainer
                    .Resolve<UserWidgetLaunchValidation>();

                var validatedOutput = validation.Validate(extensionInstance);

                if (!validatedOutput.IsError)
                {
                    // The second argument is true here, while the bulk loads call InsertInstance
                    // with the output alone.
                    ExtensionRepository.InsertInstance(validatedOutput, true);
                }
                else
                {
                    var viewModel = UnityContainer
                        .Resolve<WidgetUserErrorDialogViewModel>();

                    // The single result is wrapped in a one-item list because the view model takes
                    // a list of outputs.
                    viewModel.ValidatedOutputs = new List<ValidatedOutput> { validatedOutput };

                    DialogService.ShowCustomDialogAsync("WidgetErrorDialogUserControl", viewModel, MessageButton.Okay);
                }
            }
            catch (System.Exception ex)
            {
                ErrorLogService.LogException("Error", "SaveService.LoadSingle", ex);
            }
        }

        /// <summary>
        /// There is no try block here, so unlike the load methods, an exception from SaveAllWidget
        /// reaches the caller.
        /// </summary>
        public async Task ExecuteSave()
        {
            await ExtensionRepository.SaveAllWidget();
        }

        #endregion
    }
}
