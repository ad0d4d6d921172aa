/*
 * Turns a JSON package document into a DeviceUpdatePackage. It reads an optional version string
 * from packageInfo and two required Base64 strings, packageManifest and packageData, then decodes
 * them into byte arrays.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using System.Text.Json;

namespace Syrora.MpHal.DeviceUpdateManager.Common;

internal static class PackageHelper
{
    public static DeviceUpdatePackage ExtractPackage(string packageJson)
    {
        // Stays null when packageInfo or its version property is absent, so Info is optional.
        string[]? info = null;
        string? packageManifest, packageData;
        using (var jsonDoc = JsonDocument.Parse(packageJson))
        {
            if (jsonDoc.RootElement.TryGetProperty("packageInfo", out var infoRoot))
            {
                if (infoRoot.TryGetProperty("version", out var element))
                {
                    info = new[] { element.GetString()! };
                }
            }
            // GetProperty throws when the property is missing. GetString returns null for a JSON
            // null value.
            packageManifest = jsonDoc.RootElement.GetProperty("packageManifest").GetString();
            packageData = jsonDoc.RootElement.GetProperty("packageData").GetString();
        }

        // Missing, null or empty strings are rejected here before any Base64 decoding.
        if (string.IsNullOrEmpty(packageManifest) || string.IsNullOrEmpty(packageData))
        {
            throw new ArgumentException("Package json did not contain required data.");
        }

        return new DeviceUpdatePackage
        {
            Info = info,
            Manifest = Convert.FromBase64String(packageManifest),
            Data = Convert.FromBase64String(packageData),
        };
    }
}
