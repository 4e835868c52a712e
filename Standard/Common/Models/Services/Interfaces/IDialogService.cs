using System;
using System.Threading.Tasks;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Shows one dialog at a time in the main window and gives back the user's choice.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Set by the view that shows the dialogs: title, page name, content and buttons.
        /// </summary>
        Action<string, string, IFullDialogControlViewModel, MessageButton> DialogOpened { get; set; }

        bool IsDialogVisible { get; set; }

        void CloseDialog(bool isConfirmed);

        void ShowMessage(string title, string message, MessageButton messageButton = MessageButton.OK);

        Task<bool> ShowMessageAsync(string title, string message, MessageButton messageButton);

        Task<bool> ShowCustomDialogAsync(string pageName, IFullDialogControlViewModel controlViewModel, MessageButton messageButton);

        Task<bool> ShowCustomDialogAsync(string title, string pageName, IFullDialogControlViewModel controlViewModel, MessageButton messageButton);
    }
}
