/*
 * Talks to the firmware cloud for a device upgrade session. Each public method turns the device's
 * XML description into a query, sends one data engine request with a fresh TaskCompletionSource
 * and callback, awaits the final status and maps it into a contract. InvokeAsync wraps every call,
 * so a parsing error, a null result or any other exception comes back as a contract with Status
 * Failed instead of propagating. Versions move between dotted form and the cloud's bracketed comma
 * form through EncodeVersion, ConvertToCloudVersion and DecodeVersionString. Because the class is
 * exported as a singleton, all per-request state lives in locals, never in fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using CosmosInterfaces;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
	[Export(typeof(ICosmosDeviceServerApi), IsSingleton = true)]
	internal class CosmosDeviceServerApi : ICosmosDeviceServerApi, ILoggable
	{
		private readonly IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine;
		private readonly IUpgraderConfiguration upgraderConfiguration;
		private readonly IDeviceFirmwareUpgradeCallbacks uiCallbacks;

		/// <summary>
		/// Set from the optional constructor argument, so it is null when no logger is supplied.
		/// </summary>
		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public CosmosDeviceServerApi(
			IFirmwareUpgradeDataEngineV1 firmwareUpgradeDataEngine,
			IDeviceFirmwareUpgradeCallbacks uiCallbacks,
			IUpgraderConfiguration upgraderConfiguration,
			[Instance(IsOptional = true)] ILogging<CosmosDeviceServerApi> logging = null)
		{
			this.firmwareUpgradeDataEngine = firmwareUpgradeDataEngine;
			Logging = logging;
			this.uiCallbacks = uiCallbacks;
			this.upgraderConfiguration = upgraderConfiguration;
		}

		public Task<VersionContract> GetLatestVersionAsync(string deviceUpgradeSessionId, string deviceInfo, string serialNumber)
		{
			// The lambda runs inside InvokeAsync's try block, so a failure anywhere in it yields a
			// VersionContract with Status Failed.
			return InvokeAsync<VersionContract>(deviceInfo, serialNumber, async (query) =>
			{
				this.Log().Info("GetLatestVersionAsync: " + UpdatePackageIdentificationDataToString(query));

				var tcs = new TaskCompletionSource<CloudResponse<UpdatePackageIdentificationData>>();
				// The engine reports through the callback, which completes tcs once a non-latency
				// status arrives; the await below waits until then.
				firmwareUpgradeDataEngine.GetAvailableUpdatePackageInfo(query, new GetAvailableUpdatePackageInfoCallback(deviceUpgradeSessionId, tcs, uiCallbacks));

				var result = await tcs.Task;
				if (result == null)
				{
					throw new CommunicationException("Invalid response from FirmwareUpgradeDataProvider.GetAvailableUpdatePackageInfo");
				}

				var cr = new VersionContract
				{
					PackageId = result.Response?.UpdatePackageUid,
					Version = DecodeVersionString(result.Response?.FinalImageVersion),
					Status = ConvertErrorCode(result.CloudResponseStatus),
				};

				return cr;
			});
		}

		public Task<PayloadContract> GetFirmwareAsync(string deviceUpgradeSessionId, string deviceIdInfo, string serialNumber)
		{
			return InvokeAsync<PayloadContract>(deviceIdInfo, serialNumber, async (query) =>
			{
				this.Log().Info("GetFirmwareAsync: " + UpdatePackageIdentificationDataToString(query));
				var tcs = new TaskCompletionSource<CloudResponse<FirmwareUpdatePackage>>();
				firmwareUpgradeDataEngine.RequestAvailableUpdatePackage(query, new RequestAvailableUpdatePackageCallback(deviceUpgradeSessionId, tcs, uiCallbacks));

				var result = await tcs.Task;
				if (result == null)
				{
					throw new CommunicationException("Invalid response from FirmwareUpgradeDataProvider.RequestAvailableUpdatePackage");
				}

				var pc = new PayloadContract
				{
					Status = ConvertErrorCode(result.CloudResponseStatus)
				};

				// Response is read only on Success; on any other status FirmwareFile, PackageId
				// and ReleaseNote stay null.
				if (pc.Status == ErrorCode.Success)
				{
					// ExtractFwFromZip is lazy, so the zip is actually opened and read by ToArray
					// on the next line, still inside the try that maps failures to Failed.
					var fwFiles = ExtractFwFromZip(result.Response.ZipData);
					pc.FirmwareFile = fwFiles.ToArray();
					pc.PackageId = result.Response.UpdatePackageIdentificationData.UpdatePackageUid;
					pc.ReleaseNote = result.Response.ReleaseNotes;
				}

				return pc;
			});
		}

		public Task<ContractBase> UpgradeStartedAsync(string deviceUpgradeSessionId, string packageId, string deviceIdInfo, string serialNumber)
		{
			return InvokeAsync<ContractBase>(deviceIdInfo, serialNumber, async (query) =>
			{
				// The package id passed in is added to the query that was built from the device
				// XML.
				query.UpdatePackageUid = packageId;

				this.Log().Info("UpgradeStartedAsync: " + UpdatePackageIdentificationDataToString(query));

				var tcs = new TaskCompletionSource<CloudResponse<string>>();
				firmwareUpgradeDataEngine.RegisterUpdateStarted(query, new UpgradeStatusCallback(deviceUpgradeSessionId, tcs, uiCallbacks));

				var result = await tcs.Task;
				if (result == null)
				{
					throw new CommunicationException("Invalid response from FirmwareUpgradeDataProvider.RegisterUpdateStarted");
				}

				// PackageId is filled with the string the callback delivered, not with the
				// packageId argument.
				var cr = new ContractBase
				{
					Status = ConvertErrorCode(result.CloudResponseStatus),
					PackageId = result.Response
				};

				return cr;
			});
		}

		public Task<ContractBase> UpgradeEndedAsync(string deviceUpgradeSessionId, string transactionToken, string packageId, string finalImageVersion, string deviceIdInfo, string serialNumber)
		{
			return InvokeAsync<ContractBase>(deviceIdInfo, serialNumber, async (query) =>
			{
				// The transaction token goes into UpdateUid, and the dotted version is rewritten
				// in cloud form, so "1.2.3" becomes "[1,2,3]"; an empty version leaves
				// FinalImageVersion null.
				query.UpdateUid = transactionToken;
				query.UpdatePackageUid = packageId;
				query.FinalImageVersion = ConvertToCloudVersion(finalImageVersion);

				this.Log().Info("UpgradeEndedAsync: " + UpdatePackageIdentificationDataToString(query));

				var tcs = new TaskCompletionSource<CloudResponse<string>>();
				firmwareUpgradeDataEngine.RegisterUpdateEnded(query, new UpgradeStatusCallback(deviceUpgradeSessionId, tcs, uiCallbacks));

				var result = await tcs.Task;
				if (result == null)
				{
					throw new CommunicationException("Invalid response from FirmwareUpgradeDataProvider.RegisterUpdateEnded");
				}

				var cr = new ContractBase
				{
					Status = ConvertErrorCode(result.CloudResponseStatus),
					PackageId = result.Response
				};

				return cr;
			});
		}

		public Task<ContractBase> UpgradeFailedAsync(string deviceUpgradeSessionId, string transactionToken, string packageId, string deviceIdInfo, string serialNumber)
		{
			// T is inferred as ContractBase from the lambda's return value.
			return InvokeAsync(deviceIdInfo, serialNumber, async (query) =>
			{
				query.UpdateUid = transactionToken;
				query.UpdatePackageUid = packageId;

				this.Log().Info("UpgradeFailedAsync: " + UpdatePackageIdentificationDataToString(query));

				var tcs = new TaskCompletionSource<CloudResponse<string>>();
				firmwareUpgradeDataEngine.RegisterUpdateFailed(query, new UpgradeStatusCallback(deviceUpgradeSessionId, tcs, uiCallbacks));

				var result = await tcs.Task;
				if (result == null)
				{
					throw new CommunicationException("Invalid response from FirmwareUpgradeDataProvider.RegisterUpdateFailed");
				}

				var cr = new ContractBase
				{
					Status = ConvertErrorCode(result.CloudResponseStatus),
					PackageId = result.Response
				};

				return cr;
			});
		}

		/// <summary>
		/// The query is built inside the try, so malformed device XML or missing numeric variables
		/// are caught here too. Both catch paths return a new T that carries only Status Failed,
		/// with all other fields at their defaults.
		/// </summary>
		private async Task<T> InvokeAsync<T>(string deviceInfo, string serialNumber, Func<UpdatePackageIdentificationData, Task<T>> toInvoke)
			where T : ContractBase, new()
		{
			try
			{
				var upid = GetStreamerQueryParameters(deviceInfo, serialNumber);

				return await toInvoke(upid);
			}
			catch (CommunicationException e)
			{
				this.Log().Error(e.Message);
				return new T { Status = ErrorCode.Failed };
			}
			catch (Exception e)
			{
				this.Log().Error("Error has occurred while communicating with cloud: ", e);
				return new T { Status = ErrorCode.Failed };
			}
		}

		/// <summary>
		/// Statuses without their own case, such as Timeout, NotFound or NotAuthorized, all become
		/// Failed.
		/// </summary>
		private static ErrorCode ConvertErrorCode(CloudResponseStatus cloudResponse)
		{
			switch (cloudResponse)
			{
				case CloudResponseStatus.Latency:
					return ErrorCode.CloudLatency;
				case CloudResponseStatus.Success:
					return ErrorCode.Success;
				case CloudResponseStatus.FwNotAvailable:
					return ErrorCode.FirmwareNotAvailable;
				case CloudResponseStatus.InternalServerError:
					return ErrorCode.CloudInternalServerError;
				case CloudResponseStatus.InvalidRequest:
					return ErrorCode.CloudRequestError;
				case CloudResponseStatus.ServerNotAvailable:
					return ErrorCode.CloudServerNotAvailable;
				case CloudResponseStatus.ServerIntegrationGuidelinesError:
					return ErrorCode.ServerIntegrationGuidelinesError;
				case CloudResponseStatus.ClientIntegrationGuidelinesError:
					return ErrorCode.ClientIntegrationGuidelinesError;
				default:
					return ErrorCode.Failed;
			}
		}

		private static string DecodeVersionString(string version)
		{
			//Try to be flexible in the number of elements used when encoding
			if (string.IsNullOrEmpty(version))
			{
				return null;
			}

			// First accepts dotted text inside brackets, so "[1.2.3]" gives "1.2.3".
			if (Version.TryParse(version.Trim('[', ']'), out var ver))
			{
				return ver.ToString();
			}

			// Otherwise commas are treated as separators. Version needs two to four parts, so a
			// single part such as "[5]" fails both attempts and throws.
			version = version.Trim('[', ']').Replace(',', '.');
			if (Version.TryParse(version, out ver))
			{
				return ver.ToString();
			}

			throw new FormatException("Unknown format of version ");
		}

		static public string ConvertToCloudVersion(string version)
		{
			if (string.IsNullOrEmpty(version))
			{
				return null;
			}

			// Only swaps dots for commas and adds brackets, with no padding, so "1.2" becomes
			// "[1,2]".
			return "[" + version.Replace(".", ",") + "]";
		}

		private UpdatePackageIdentificationData GetStreamerQueryParameters(string deviceInformation, string serialNumber = "")
		{
			// XDocument.Parse throws on malformed XML, and InvokeAsync catches it.
			var docXml = XDocument.Parse(deviceInformation);

			var upid = GetUpdatePackageIdentificationData(docXml);
			// The market name and fitting application version come from configuration, not from
			// the device XML.
			upid.MarketInfo = upgraderConfiguration.MarketName;
			upid.FittingApplicationVersion = EncodeVersion(upgraderConfiguration.FittingSoftwareVersion);
			upid.SerialNumber = serialNumber;
			return upid;
		}

		private static UpdatePackageIdentificationData GetUpdatePackageIdentificationData(XDocument deviceDoc)
		{
			// Numeric fields use int.Parse, so a missing variable (null) or non-numeric text
			// throws and the whole request fails; the string fields just stay null when absent.
			return new UpdatePackageIdentificationData
			{
				ProductCategory = GetHiidVariable(deviceDoc, "ProductCategory"),
				InternalInstrumentBrand = int.Parse(GetHiidVariable(deviceDoc, "InternalInstrumentBrand"), CultureInfo.InvariantCulture),
				InternalInstrumentModel = int.Parse(GetHiidVariable(deviceDoc, "InternalInstrumentModel"), CultureInfo.InvariantCulture),
				BrandedProductModelVersion = int.Parse(GetHiidVariable(deviceDoc, "BrandedProductModelVersion"), CultureInfo.InvariantCulture),
				GenericModel = int.Parse(GetHiidVariable(deviceDoc, "GenericModel"), CultureInfo.InvariantCulture),
				GenericModelVersion = int.Parse(GetHiidVariable(deviceDoc, "GenericModelVersion"), CultureInfo.InvariantCulture),
				HardwarePlatformConfiguration = int.Parse(GetHiidVariable(deviceDoc, "HardwarePlatformConfiguration"), CultureInfo.InvariantCulture),
				HardwarePlatformConfigurationVersion = int.Parse(GetHiidVariable(deviceDoc, "HardwarePlatformConfigurationVersion"), CultureInfo.InvariantCulture),
				FittingApplicationMinimumVersion = GetHiidVariable(deviceDoc, "FittingApplicationMinimumVersion"),
				ReleasePackageVersion = GetHiidVariable(deviceDoc, "ReleasePackageVersion"),
				FinalImageVersion = GetHiidVariable(deviceDoc, "FinalImageVersion")
			};
		}

		private static string GetHiidVariable(XDocument deviceDoc, string variableName)
		{
			// Every Variable element must carry a Link attribute, and the matched one a PrimValue
			// attribute. No match gives null, and more than one match makes SingleOrDefault throw.
			return deviceDoc.Root.Descendants("Variable")
				.Where(n => n.Attribute("Link").Value == variableName)
				.Select(n => n.Attribute("PrimValue").Value)
				.SingleOrDefault();
		}

		public static string EncodeVersion(string version)
		{
			if (string.IsNullOrEmpty(version))
			{
				return string.Format($"[0,0,0,0]");
			}

			// Pads to exactly four parts, so "2.1" gives "[2,1,0,0]". Parts are copied as text
			// without validation, and more than four parts overrun the array and throw.
			var ver = Enumerable.Repeat("0", 4).ToArray();
			var elements = version.Split('.');
			for (var i = 0; i < elements.Length; i++)
			{
				ver[i] = elements[i];
			}

			return $"[{ver.Aggregate((a, b) => $"{a},{b}")}]";
		}

		private static IEnumerable<FirmwareFile> ExtractFwFromZip(byte[] zipFile)
		{
			// The outer archive must contain exactly one entry whose name ends in .zip in any
			// letter case, otherwise Single throws; that inner archive holds the firmware files.
			using var outer = new MemoryStream(zipFile);
			outer.Position = 0;
			var zip = new ZipArchive(outer);
			var firmwareZip = new ZipArchive(zip.Entries.Single(e => e.FullName.ToUpperInvariant().EndsWith(".zip".ToUpperInvariant())).Open());

			// Directory entries (ending in '/') and empty files are skipped, and names get the
			// local path separator, so "dsp/a.bin" becomes "dsp\a.bin" on Windows.
			foreach (var entry in firmwareZip.Entries.Where(e => !e.FullName.EndsWith("/") && e.Length > 0))
			{
				yield return new FirmwareFile
				{
					FileName = entry.FullName.Replace('/', Path.DirectorySeparatorChar),
					File = StreamToByteArray(entry.Open())
				};
			}
		}

		/// <summary>
		/// Copies from the stream's current position to its end into a new array.
		/// </summary>
		private static byte[] StreamToByteArray(Stream stream)
		{
			using var memoryStream = new MemoryStream();
			stream.CopyTo(memoryStream);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Builds the multi-line log text for a query; Scope and Style are printed although this
		/// class never sets them.
		/// </summary>
		private static string UpdatePackageIdentificationDataToString(UpdatePackageIdentificationData upid)
		{
			var sb = new StringBuilder();
			sb.AppendLine("PARAMETERS FOR REST CALL");
			sb.AppendLine("UpdateUid " + upid.UpdateUid);
			sb.AppendLine("UpdatePackageUid " + upid.UpdatePackageUid);
			sb.AppendLine("ProductCategory " + upid.ProductCategory);
			sb.AppendLine("InternalInstrumentBrand " + upid.InternalInstrumentBrand.ToString());
			sb.AppendLine("InternalInstrumentModel " + upid.InternalInstrumentModel.ToString());
			sb.AppendLine("BrandedProductModelVersion " + upid.BrandedProductModelVersion.ToString());
			sb.AppendLine("GenericModel " + upid.GenericModel.ToString());
			sb.AppendLine("GenericModelVersion " + upid.GenericModelVersion.ToString());
			sb.AppendLine("HardwarePlatformConfiguration " + upid.HardwarePlatformConfiguration.ToString());
			sb.AppendLine("HardwarePlatformConfigurationVersion " + upid.HardwarePlatformConfigurationVersion.ToString());
			sb.AppendLine("FittingApplicationMinimumVersion " + upid.FittingApplicationMinimumVersion);
			sb.AppendLine("FittingApplicationVersion " + upid.FittingApplicationVersion);
			sb.AppendLine("ReleasePackageVersion " + upid.ReleasePackageVersion);
			sb.AppendLine("FinalImageVersion " + upid.FinalImageVersion);
			sb.AppendLine("SerialNumber " + upid.SerialNumber);
			sb.AppendLine("MarketInfo " + upid.MarketInfo);
			sb.AppendLine("Scope " + upid.Scope);
			sb.AppendLine("Style " + upid.Style);
			return sb.ToString();
		}
	}
}
