using GalaSoft.MvvmLight;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;

namespace WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs
{
    /// <summary>
    /// Content of the change log dialog; the view holds the text.
    /// </summary>
    public class ChangeLogDialogViewModel : ViewModelBase, IFullDialogControlViewModel
    {
    }
}
