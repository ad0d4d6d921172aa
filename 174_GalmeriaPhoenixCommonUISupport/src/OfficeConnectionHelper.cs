/*
 * Extension methods that open and close Noah office connections through IOfficeSystemManager.
 * OpenNoahConnection builds a connection string from the file path and access mode. It then fills
 * the connection parameters and calls Connect. CloseConnection only forwards the key to
 * Disconnect.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class OfficeConnectionHelper
    {
        public static OfficeConnectionKey OpenNoahConnection(this IOfficeSystemManager officeSystemManager, string file, bool readOnly, OfficeConnectionKey currentConnection)
        {
            if (string.IsNullOrEmpty(file))
            {
                // A null or empty path is rejected before any connection is attempted.
                throw new ArgumentException("File path can't be empty", nameof(file));
            }

            string accessMode = readOnly ? "ReadOnly" : "SequentialWriteOnly";
            // For example, file "a.dat" with readOnly true gives FilePath="a.dat"
            // AccessMode="ReadOnly". InvariantCulture keeps the format the same in every locale.
            string connectionString = string.Format(CultureInfo.InvariantCulture, "FilePath=\"{0}\" AccessMode=\"{1}\"", file, accessMode);
            var parameters = new OfficeConnectionParameters
            {
                ConnectionString = connectionString,
                Provider = OfficeId.Noah3,
                ApplicationGuid = Guid.NewGuid().ToString(),
                UserName = WindowsIdentity.GetCurrent()?.Name,
                ModuleId = currentConnection?.ModuleId ?? 0
            };

            return officeSystemManager.Connect(parameters);
        }

        public static void CloseConnection(this IOfficeSystemManager officeSystemManager, OfficeConnectionKey connectionKey)
        {
            officeSystemManager.Disconnect(connectionKey);
        }
    }
}
