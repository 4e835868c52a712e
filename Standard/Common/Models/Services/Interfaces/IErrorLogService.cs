using System;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Records failures of the launcher and of its add-ons.
    /// </summary>
    public interface IErrorLogService
    {
        void LogException(string SenderName, string Action, Exception exception, bool isExternal = false);

        /// <summary>
        /// Logs the exception and also tells the user through a message dialog.
        /// </summary>
        void LogExceptionWithDialog(string title, string area, string message, Exception exc, bool isExternal = false);

        void LogMessage(string title, string message, bool isExternal = false);
    }
}
