using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
using Newtonsoft.Json;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Data engine of the offline upgrade sessions: answers from the update packages kept in the upgrader's package folder,
    /// each a *.json file holding a package as the update service gives it (identification data and zip data); development
    /// packages are kept in its "Development" folder and are offered only when they are allowed. A package found is
    /// answered for the requested serial number. Nothing is sent anywhere, so registrations of an update stay unsent.
    /// </summary>
    [Export("Offline", typeof(IFirmwareUpgradeDataEngineV2), IsSingleton = true)]
    internal class OfflineFirmwareUpgradeDataEngine : IFirmwareUpgradeDataEngineV2
    {
        private const string DevelopmentFolderName = "Development";
        private readonly Lazy<IUpgraderConfiguration> upgraderConfiguration;

        [ImportingConstructor]
        public OfflineFirmwareUpgradeDataEngine(Lazy<IUpgraderConfiguration> upgraderConfiguration)
        {
            this.upgraderConfiguration = upgraderConfiguration;
        }

        private string PackageFolder => this.upgraderConfiguration.Value.UpdatePackageFolder;

        public Task<bool> IsAlive(CancellationToken cancellationToken) => Task.FromResult(Directory.Exists(this.PackageFolder));

        public Task<RequestResult<string>> RegisterUpdateStarted(UpdatePackageIdentificationData request) => NotSent();

        public Task<RequestResult<string>> RegisterUpdateEnded(UpdatePackageIdentificationData request) => NotSent();

        public Task<RequestResult<string>> RegisterUpdateFailed(UpdatePackageIdentificationData request) => NotSent();

        public Task<RequestResult<FirmwareUpdatePackage>> RequestAvailableUpdatePackage(UpdatePackageIdentificationData availablePackageData, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            var package = this.FindPackage(availablePackageData, allowDevelopmentPackages);
            return Task.FromResult(new RequestResult<FirmwareUpdatePackage>
            {
                ResponseStatus = package == null ? CloudResponseStatus.FwNotAvailable : CloudResponseStatus.Success,
                Result = package,
            });
        }

        /// <summary>The packages kept for the identifications; one without a package is left out.</summary>
        public Task<RequestResult<FirmwareUpdatePackage[]>> RequestAvailableUpdatePackages(UpdatePackageIdentificationData[] availablePackageDatum, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken)
        {
            return Task.FromResult(new RequestResult<FirmwareUpdatePackage[]>
            {
                ResponseStatus = CloudResponseStatus.Success,
                Result = availablePackageDatum.Select(data => this.FindPackage(data, allowDevelopmentPackages)).Where(package => package != null).ToArray(),
            });
        }

        /// <summary>The kept package whose identification data names the content URL.</summary>
        public Task<RequestResult<FirmwareUpdatePackage>> RetrieveBlobData(string contentUrl, CancellationToken cancellationToken)
        {
            var package = this.ReadPackages(true).FirstOrDefault(kept => kept.UpdatePackageIdentificationData.ContentUrl == contentUrl);
            return Task.FromResult(new RequestResult<FirmwareUpdatePackage>
            {
                ResponseStatus = package == null ? CloudResponseStatus.FileNotFound : CloudResponseStatus.Success,
                Result = package,
            });
        }

        private static Task<RequestResult<string>> NotSent() =>
            Task.FromResult(new RequestResult<string> { ResponseStatus = CloudResponseStatus.NotSent });

        /// <summary>The first kept package (development packages first, when allowed) of the instrument's brand and model.</summary>
        private FirmwareUpdatePackage FindPackage(UpdatePackageIdentificationData identification, bool allowDevelopmentPackages)
        {
            var package = this.ReadPackages(allowDevelopmentPackages).FirstOrDefault(kept =>
                kept.UpdatePackageIdentificationData.InternalInstrumentBrand == identification.InternalInstrumentBrand &&
                kept.UpdatePackageIdentificationData.InternalInstrumentModel == identification.InternalInstrumentModel);
            if (package != null)
            {
                package.UpdatePackageIdentificationData.SerialNumber = identification.SerialNumber;
            }

            return package;
        }

        private IEnumerable<FirmwareUpdatePackage> ReadPackages(bool withDevelopmentPackages)
        {
            var folders = withDevelopmentPackages ? new[] { Path.Combine(this.PackageFolder, DevelopmentFolderName), this.PackageFolder } : new[] { this.PackageFolder };
            return folders.Where(Directory.Exists)
                .SelectMany(folder => Directory.GetFiles(folder, "*.json").OrderBy(file => file, StringComparer.OrdinalIgnoreCase))
                .Select(file => JsonConvert.DeserializeObject<FirmwareUpdatePackage>(File.ReadAllText(file)))
                .Where(package => package?.UpdatePackageIdentificationData != null);
        }
    }
}
