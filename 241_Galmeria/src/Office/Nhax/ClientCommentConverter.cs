using System;
using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax
{
    /// <summary>
    /// A client comment as Base64 text of its bytes in the Noah file encoding (comment format "1").
    /// </summary>
    internal static class ClientCommentConverter
    {
        public static string StringToBase64(string comment)
        {
            return Convert.ToBase64String(EnvironmentConfiguration.Instance.Encoding.GetBytes(comment ?? string.Empty));
        }

        public static string FromBase64ToString(string base64)
        {
            return EnvironmentConfiguration.Instance.Encoding.GetString(Convert.FromBase64String(base64 ?? string.Empty));
        }
    }
}
