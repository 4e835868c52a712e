using System;
using System.Text;

namespace WindowsWidgets.Standard.Common.Utilities.Helpers
{
    /// <summary>
    /// The catalog and data files are stored as Base64 of UTF-8 JSON.
    /// </summary>
    public static class BasicHashFunction
    {
        public static string Decrypt(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
