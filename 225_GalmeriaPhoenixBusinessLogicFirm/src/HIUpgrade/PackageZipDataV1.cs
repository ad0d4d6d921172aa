/*
 * Unpacks the first package format, a zip holding a configuration image, a driver route and a
 * driver file as raw bytes next to the identification XML. The constructor reads everything while
 * the archive is open, and a failure leaves the affected properties null, so IsValid fails.
 * GetHiUpgradePackage relies on IsValid having passed, because it forces the nullable files to
 * non-null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class PackageZipDataV1 : PackageZipCommon {
        private const string ImageBinFilename = "ConfigurationImage.bin";
        private const string DriverRouteBinFilename = "ReadWriteImageDriverRoute.bin";
        private const string DriverBinFilename = "ReadWriteImageDriverFile.bin";

        public byte[]? ImageFile { get; }
        public byte[]? DriverRouteFile { get; }
        public byte[]? DriverFile { get; }

        /// <summary>
        /// This catch covers opening the archive. An error in a single entry is caught in
        /// GetFileBytes and nulls only that file.
        /// </summary>
        internal PackageZipDataV1(byte[] zipData, ILogging? logging) {
            Logging = logging;
            try {
				using (var zipMemory = new MemoryStream(zipData)) {
					using (var zip = new ZipArchive(zipMemory)) {
						// Read the soft ware revision
						SoftwareRevision = GetVersion(zip, IdentificationDataFileName);
						
						// Read the files
						ImageFile = GetFileBytes(zip, ImageBinFilename);
						DriverRouteFile = GetFileBytes(zip, DriverRouteBinFilename);
						DriverFile = GetFileBytes(zip, DriverBinFilename);
					}
				}
            }
            catch (Exception e) {
                Logging?.Error("Exception caught while creating zip upgrade package. Message: " + e.Message, e);
            }
        }

	/// <summary>
	/// All three files must be present and non-empty and the revision non-blank, so an empty entry
	/// counts as invalid.
	/// </summary>
	public override bool IsValid() => ImageFile != null && ImageFile.Length > 0 &&
	                                  DriverRouteFile != null && DriverRouteFile.Length > 0 &&
	                                  DriverFile != null && DriverFile.Length > 0 &&
	                                  !string.IsNullOrWhiteSpace(SoftwareRevision);

        public HiUpgradePackage? GetHiUpgradePackage(UpdatePackageIdentificationData identificationData, IQueryHipcModel queryHipcModel) {
	        return new HiUpgradePackage {
				DriverBytes = DriverFile!,
				DriverRoute = DriverRouteFile,
				FirmwareImage = ImageFile!,
				Vent = identificationData.Vent == null ? null : queryHipcModel.TryConvertHipcEntityToHiidProperty(identificationData.Vent, out var vent) ? new StringProperty(vent.Key, (vent.Value as string)!) : null,
				UpgradeId = new Guid(identificationData.UpdateUid),
			};
        }

        private byte[]? GetFileBytes(ZipArchive zip, string filename) {
            try {
				// A missing entry returns null without logging, while several matches make
				// SingleOrDefault throw, which is logged.
				var fileEntry = zip.Entries.SingleOrDefault(e => e.FullName.EndsWith(filename));
				if (fileEntry == null) {
					return null;
				}

				using (var memStream = new MemoryStream()) {
					using (var fileStream = fileEntry.Open()) {
						fileStream.CopyTo(memStream);
						return memStream.ToArray();
					}
				}
            }
            catch (Exception e) {
                Logging?.Error("Caught exception while processing update package, update will not be possible. Message: " + e.Message, e);
                return null;
            }
        }
    }
