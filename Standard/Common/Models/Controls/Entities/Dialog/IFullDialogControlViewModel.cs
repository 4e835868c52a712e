namespace WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog
{
    /// <summary>
    /// Content of a dialog shown through the dialog service.
    /// </summary>
    public interface IFullDialogControlViewModel
    {
    }
}
