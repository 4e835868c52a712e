using GalaSoft.MvvmLight;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;

namespace WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Dialog
{
    /// <summary>
    /// Content of a plain message dialog.
    /// </summary>
    public class MessageDialogViewModel : ViewModelBase, IFullDialogControlViewModel
    {
        private string messageText;

        /// <summary>
        /// Gets or sets the text the dialog shows.
        /// </summary>
        public string MessageText { get => messageText; set => Set(ref messageText, value); }
    }
}
