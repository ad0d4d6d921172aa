/*
 * Base for both zip package readers, holding the logger and the software revision, which it reads
 * from the identification XML in the archive. Subclasses set Logging before calling GetVersion and
 * define their own IsValid rule.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal abstract class PackageZipCommon {
    protected const string IdentificationDataFileName = "UpdatePackageIdentificationData.xml";

    protected ILogging? Logging;

    public abstract bool IsValid();

    public string? SoftwareRevision { get; protected set; }

    protected string? GetVersion(ZipArchive zip, string filename) {
            try {
				// Single throws when no entry or several entries end with the name, and the catch
				// turns that into a logged error and a null revision.
				var fileEntry = zip.Entries.Single(e => e.FullName.EndsWith(filename));
				
				var xmlDoc = new XmlDocument();
				xmlDoc.Load(fileEntry.Open());

				// Null without logging when the wireless content setup, the variable or its
				// PrimValue attribute is missing.
				var softwareRevision = xmlDoc.SelectSingleNode(".//ContentSetup[@Link='Wireless']/Variables/Variable[@Link='software_revision_string']")?.Attributes?["PrimValue"]?.Value;

				return softwareRevision;
            }
            catch (Exception e) {
                Logging?.Error("Caught exception while processing update package, update will not be possible. Message: " + e.Message, e);
                return null;
            }
        }
}
