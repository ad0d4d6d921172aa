/*
 * Unpacks the second package format, where the primary and maintenance apps are JSON text files in
 * folders of those names next to the identification XML. The constructor reads both apps and the
 * revision while the archive is open. Any failure is logged and leaves properties null, so IsValid
 * fails.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class PackageZipDataV2 : PackageZipCommon {
    private const string PrimaryAppFolderName = "Primary";
    private const string MaintenanceAppFolderName = "Maintenance";

    public string? PrimaryAppFile { get; }
    public string? MaintenanceAppFile { get; }

    internal PackageZipDataV2(byte[] zipData, ILogging? logging) {
	    Logging = logging;
	    try {
		    using (var zipMemory = new MemoryStream(zipData)) {
			    using (var zip = new ZipArchive(zipMemory)) {
				    // Read the soft ware revision
				    SoftwareRevision = GetVersion(zip, IdentificationDataFileName);

				    PrimaryAppFile = GetAppFile(zip, PrimaryAppFolderName);
				    MaintenanceAppFile = GetAppFile(zip, MaintenanceAppFolderName);
			    }
		    }
	    }
	    catch (Exception e) {
		    Logging?.Error("Exception caught while creating zip upgrade package. Message: " + e.Message, e);
	    }
    }

    public override bool IsValid() =>
	    !string.IsNullOrWhiteSpace(PrimaryAppFile) &&
	    !string.IsNullOrWhiteSpace(MaintenanceAppFile) &&
	    !string.IsNullOrWhiteSpace(SoftwareRevision);

    private string? GetAppFile(ZipArchive zip, string appName) {
	    // The pattern is unanchored, so the folder may sit anywhere in the path and the match may
	    // span subfolders; "x/Primary/a/b.duffy.json" matches.
	    string pattern = $"({appName}\\/)(.*)(\\.duffy\\.json)";
	    
	    try {
		    // More than one matching entry makes SingleOrDefault throw, and the catch logs it and
		    // returns null.
		    var fileEntry = zip.Entries.SingleOrDefault(x => Regex.Match(x.FullName, pattern).Success);
		    
		    if (fileEntry is null) {
			    return null;
		    }

		    using var stream = fileEntry.Open();
		    using StreamReader reader = new StreamReader(stream);
		    // Returns the whole file as text, decoded by StreamReader's default UTF-8 with byte
		    // order mark detection.
		    return reader.ReadToEnd();
	    }
	    catch (Exception e)
	    {
		    Logging?.Error("Caught exception while processing update package, update will not be possible. Message: " + e.Message, e);
		    return null;
	    }
    }

}
