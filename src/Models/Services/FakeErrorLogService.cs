/*
 * Implements the error-log interface with methods that do nothing, so exceptions and messages
 * passed to it are neither recorded nor shown.
 */
using System;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class FakeErrorLogService : IErrorLogService
    {
        public void LogException(string title, string area, Exception exc, bool isExternal = false)
        {
        }

        public void LogExceptionWithDialog(string title, string area, string message, Exception exc, bool isExternal = false)
        {
        }

        public void LogMessage(string title, string message, bool isExternal = false)
        {
        }
    }
}
