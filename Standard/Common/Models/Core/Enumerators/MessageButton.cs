namespace WindowsWidgets.Standard.Common.Models.Core.Enumerators
{
    /// <summary>
    /// Buttons a dialog offers.
    /// </summary>
    public enum MessageButton
    {
        OK,
        Okay,
        YesNo,
        OkayCancel,
        None
    }
}
