/*
 * Unzips an in-memory downloaded package and reads two entries as text into firmware package
 * content: one whose path starts with "Primary" and one starting with "Maintenance". Any failure
 * is logged and returns null, including a missing or repeated entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder.Extracting;

internal sealed class UpdatePackageExtractor : IUpdatePackageExtractor
{
    private readonly IAppLogger<UpdatePackageExtractor> _logger;

    private const string PrimaryAppFolderName = "Primary";
    private const string MaintenanceAppFolderName = "Maintenance";

    public UpdatePackageExtractor(IAppLogger<UpdatePackageExtractor> logger)
    {
        _logger = logger;
    }

    public async Task<FirmwarePackageContent?> UnpackDownloadedPackageAsync(DownloadedPackage package)
    {
        try
        {
            _logger.LogOperationStarted();
            
            using var memoryStream = new MemoryStream(package.Content);
            
            // The archive reads from the memory stream. Because using declarations dispose in
            // reverse order, the archive is disposed before the stream.
            using var zip = new ZipArchive(memoryStream);
            var primary = await GetAppFile(zip, PrimaryAppFolderName);
            var maintenance = await GetAppFile(zip, MaintenanceAppFolderName);

            _logger.LogOperationSucceeded("Successfully unzipped firmware update package");

            return new FirmwarePackageContent(primary, maintenance);
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
            return null;
        }
    }

    private static async Task<string> GetAppFile(ZipArchive zip, string appName)
    {
        // Single throws if no entry, or more than one, has a full name starting with the prefix.
        // For example, Primary/a and Primary/b together fail, and so does an archive with no
        // Primary entry.
        var entry = zip.Entries.Single(x => x.FullName.StartsWith(appName));
        using var stream = entry.Open();
        using var reader = new StreamReader(stream);
        
        var wfuFileContent =
            await reader.ReadToEndAsync();
        return wfuFileContent;
    }
}
