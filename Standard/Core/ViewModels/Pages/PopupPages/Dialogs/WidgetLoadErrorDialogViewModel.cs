namespace WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs
{
    /// <summary>
    /// Lists the saved widgets that could not be restored at startup.
    /// </summary>
    public class WidgetLoadErrorDialogViewModel : WidgetErrorDialogViewModelBase
    {
    }
}
