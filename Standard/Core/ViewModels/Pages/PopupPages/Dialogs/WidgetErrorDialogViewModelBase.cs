using System.Collections.Generic;
using GalaSoft.MvvmLight;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Core.Models.Repository.Core;

namespace WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs
{
    /// <summary>
    /// Content of a dialog that lists the failed checks of widget instances.
    /// </summary>
    public abstract class WidgetErrorDialogViewModelBase : ViewModelBase, IFullDialogControlViewModel
    {
        private List<ValidatedOutput> validatedOutputs = new List<ValidatedOutput>();

        /// <summary>
        /// Gets or sets the failed instances; the dialog lists the messages of each.
        /// </summary>
        public List<ValidatedOutput> ValidatedOutputs { get => validatedOutputs; set => Set(ref validatedOutputs, value); }
    }
}
