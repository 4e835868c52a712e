using System;

namespace WindowsWidgets.Standard.Common.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// False when the text is null or not a boolean.
        /// </summary>
        public static bool ToBool(this string text)
        {
            return bool.TryParse(text, out bool value) && value;
        }

        /// <summary>
        /// 0 when the text is null or not a number.
        /// </summary>
        public static int ToInt(this string text)
        {
            return int.TryParse(text, out int value) ? value : 0;
        }

        /// <summary>
        /// A version is supported when it has the host's major version and is not newer than the
        /// host; a missing or malformed version is not.
        /// </summary>
        public static bool IsSupportedVersion(this string version, string hostVersion)
        {
            if (!Version.TryParse(version, out Version extension) || !Version.TryParse(hostVersion, out Version host))
            {
                return false;
            }

            return extension.Major == host.Major && extension <= host;
        }
    }
}
