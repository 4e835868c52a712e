namespace WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs
{
    /// <summary>
    /// Lists why a widget the user launched could not start.
    /// </summary>
    public class WidgetUserErrorDialogViewModel : WidgetErrorDialogViewModelBase
    {
    }
}
