/*
 * Every public method ends in Append, which builds one tab-separated line and appends it to the
 * log file. LogExceptionWithDialog writes its entry before showing the dialog, and logs a failing
 * dialog instead of throwing. The constants and the dialog service come from the container each
 * time they are used, so they need only be registered before the first entry.
 */
using System;
using System.IO;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace ExtensionHosting.Models.Services
{
    /// <summary>
    /// Appends one line per entry (time, title, area, text) to
    /// &lt;LocalApplicationData&gt;/&lt;ICommonConstants.LogDisplayName&gt;.log. Writers take turns;
    /// logging never throws.
    /// </summary>
    public class ErrorLogService : IErrorLogService
    {
        #region Constructor

        public ErrorLogService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        private ICommonConstants CommonConstants => UnityContainer.Resolve<ICommonConstants>();

        private IDialogService DialogService => UnityContainer.Resolve<IDialogService>();

        #endregion Property Injection

        #region Private Properties

        /// <summary>
        /// Static, so all instances in the process share it; it does not order writes from other
        /// processes.
        /// </summary>
        private static readonly object FileLock = new object();

        #endregion Private Properties

        #region Public Methods

        public void LogException(string SenderName, string Action, Exception exception, bool isExternal = false)
        {
            // A null exception gives null text, which Append writes as an empty field.
            Append(SenderName, Action, exception?.ToString(), isExternal);
        }

        /// <summary>
        /// Logs the exception with the message, then shows the message to the user.
        /// </summary>
        public void LogExceptionWithDialog(string title, string area, string message, Exception exc, bool isExternal = false)
        {
            Append(title, area, $"{message} {exc}", isExternal);
            try
            {
                DialogService.ShowMessage(title, message);
            }
            catch (Exception e)
            {
                // Goes straight to Append, so a failing dialog cannot start another dialog.
                Append(nameof(ErrorLogService), nameof(LogExceptionWithDialog), e.ToString(), false);
            }
        }

        public void LogMessage(string title, string message, bool isExternal = false)
        {
            // An empty area keeps the same five fields as an exception entry.
            Append(title, string.Empty, message, isExternal);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Writes the entry as one line: line breaks in the text become " | ".
        /// </summary>
        private void Append(string title, string area, string text, bool isExternal)
        {
            try
            {
                // CRLF is replaced before LF so a Windows break becomes one separator: "a\r\nb"
                // gives "a | b".
                var line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), isExternal ? "External" : "Internal",
                    title, area, (text ?? string.Empty).Replace("\r\n", " | ").Replace("\n", " | "));
                // Creates the folder when it is missing.
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                var path = Path.Combine(folder, CommonConstants.LogDisplayName + ".log");
                // Only the file write is inside the lock; the line is built before it.
                lock (FileLock)
                {
                    File.AppendAllText(path, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // Nowhere left to report a failure of the log itself.
            }
        }

        #endregion Private Methods
    }
}
