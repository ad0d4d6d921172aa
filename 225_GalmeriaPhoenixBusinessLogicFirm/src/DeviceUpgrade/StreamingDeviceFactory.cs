/*
 * Builds the session's record of a detected device by asking the server for the latest firmware
 * version and making sure that package is stored locally. Package folders sit under the configured
 * update folder, one per package id. A folder that exists is taken as a complete package; a
 * missing one is downloaded, written to a temporary folder and moved into place. Each folder path
 * is checked to resolve inside its base folder. Server errors are not thrown but recorded in the
 * returned device's Error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
	[Export(typeof(IStreamingDeviceFactory), IsSingleton = true)]
	internal class StreamingDeviceFactory : IStreamingDeviceFactory
	{
		private const string ReleaseNotesFileName = "ReleaseNote.txt";
		private const string PackageFileName = "Package.xml";
		private readonly ICosmosDeviceServerApi cosmosServer;
		private readonly IUpgraderConfiguration configuration;

		[ImportingConstructor]
		public StreamingDeviceFactory(ICosmosDeviceServerApi cosmosServer, IUpgraderConfiguration configuration)
		{
			this.cosmosServer = cosmosServer;
			this.configuration = configuration;
		}

		/// <summary>
		/// A local package is reused when its folder exists; otherwise the firmware is downloaded
		/// and saved. Path and version fields come from the version response even when the download
		/// fails.
		/// </summary>
		public async Task<StreamingDevice> CreateAsync(string deviceUpgradeSessionId, CosmosDevice device)
		{
			var serialNumber = device.SerialNumber.ToString(CultureInfo.InvariantCulture);

			var version = await this.cosmosServer.GetLatestVersionAsync(deviceUpgradeSessionId, device.DeviceInformation, device.SerialNumber.ToString(CultureInfo.InvariantCulture));
			var status = version.Status;
			string releaseNote = null;

			if (version.Status == ErrorCode.Ok)
			{
				if (this.FirmwareExists(version.PackageId))
				{
					// Returns an empty string when the stored package has no release note file.
					releaseNote = ReadReleaseNote(this.PackageFolder(version.PackageId));
				}
				else
				{
					var payload = await this.cosmosServer.GetFirmwareAsync(deviceUpgradeSessionId, device.DeviceInformation, serialNumber);
					// From here on, Error reflects the download result rather than the version
					// query.
					status = payload.Status;

					if (payload.Status == ErrorCode.Ok)
					{
						SaveReleaseNote(SaveFirmware(payload.PackageId, payload.FirmwareFile), payload.ReleaseNote);
						releaseNote = payload.ReleaseNote;
					}
				}
			}

			// Version.Parse throws on a non-empty string that is not a valid version.
			var availableFirmwareVersion = string.IsNullOrEmpty(version.Version) ? null : Version.Parse(version.Version);
			var packageFolder = string.IsNullOrEmpty(version.PackageId) ? null : PackageFolder(version.PackageId);
			var packagePath = string.IsNullOrEmpty(version.PackageId) ? null : Path.Combine(packageFolder, PackageFileName);
			// Release notes are shown only for a real upgrade. For example, with device firmware
			// 2.1.0 and available 2.1.0 they are null, while with 2.0.0 and status Ok they are
			// passed on.
			var availableReleaseNotes = (status == ErrorCode.Ok && !device.FirmwareVersion.Equals(availableFirmwareVersion)) ? releaseNote : null;

			return new StreamingDevice
			{
				Id = device.Id,
				DeviceType = device.DeviceType,
				DeviceInformation = device.DeviceInformation,
				AvailableFirmwareVersion = availableFirmwareVersion,
				Error = status,
				FirmwareVersion = device.FirmwareVersion,
				IsInSafeMode = device.IsInSafeMode,
				OemId = device.Oem,
				PackageId = version.PackageId,
				SerialNumber = device.SerialNumber,
				ReleaseNotes = availableReleaseNotes,
				PackagePath = packagePath
			};
		}

		private string PackageFolder(string packageId)
		{
			// Throws when packageId would lead outside the update folder, for example a value
			// starting with "..".
			return EnsureWithinFolder(this.configuration.UpdatePackageFolder, Path.Combine(this.configuration.UpdatePackageFolder, packageId));
		}

		private static string EnsureWithinFolder(string baseFolder, string path)
		{
			// An empty base folder is treated as the current directory.
			var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			// The trailing separator stops a sibling folder from matching by prefix: root
			// "C:\pkgs" would otherwise accept "C:\pkgs2\x". It also means a path equal to the
			// root itself is rejected.
			var rootWithSeparator = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? Path.Combine(".", path) : path);

			if (!fullPath.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException($"Path '{path}' is outside of folder '{root}'.");
			}

			// Returns the path as given, not its resolved full form.
			return path;
		}

		public bool FirmwareExists(string packageId)
		{
			return Directory.Exists(this.PackageFolder(packageId));
		}

		/// <summary>
		/// Writes nothing if the folder already exists, and nothing if files is null. The files are
		/// written to a temporary folder that is moved into place once every file is written, so an
		/// existing package folder always holds the whole package.
		/// </summary>
		private string SaveFirmware(string packageId, IEnumerable<FirmwareFile> files)
		{
			var folder = this.PackageFolder(packageId);

			if (!Directory.Exists(folder))
			{
				if (files != null)
				{
					var partialFolder = folder + ".partial";

					// A temporary folder left by an earlier interrupted write is removed so the
					// package is rebuilt from scratch.
					if (Directory.Exists(partialFolder))
					{
						Directory.Delete(partialFolder, true);
					}

					Directory.CreateDirectory(partialFolder);

					foreach (var firmware in files)
					{
						// Each file name may contain subfolders, which are created here. Names
						// resolving outside the temporary folder throw before anything is written.
						var fileName = EnsureWithinFolder(partialFolder, Path.Combine(partialFolder, firmware.FileName));
						var directory = Path.GetDirectoryName(fileName);

						if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
						{
							Directory.CreateDirectory(directory);
						}

						CreateFwFile(fileName, firmware.File);
					}

					// Directory.Move throws if the package folder has appeared in the meantime.
					Directory.Move(partialFolder, folder);
				}
			}

			return folder;
		}

		private static void CreateFwFile(string fileName, IReadOnlyCollection<byte> content)
		{
			// FileMode.CreateNew throws if the file already exists, so two entries with the same
			// FileName fail the save.
			using (var fileStream = new FileStream(fileName, FileMode.CreateNew))
			{
				fileStream.Write(content.ToArray(), 0, content.Count);
				fileStream.Flush();
			}
		}

		private static void SaveReleaseNote(string folder, string releaseNote)
		{
			var fileName = Path.Combine(folder, ReleaseNotesFileName);
			// When SaveFirmware wrote nothing because files was null, the folder is missing and
			// the note is skipped.
			if (Directory.Exists(folder))
			{
				File.WriteAllText(fileName, releaseNote);
			}
		}

		private static string ReadReleaseNote(string folder)
		{
			var fileName = Path.Combine(folder, ReleaseNotesFileName);

			return File.Exists(fileName) ? File.ReadAllText(fileName) : string.Empty;
		}
	}
}
