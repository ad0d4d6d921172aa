/*
 * Runs firmware upgrades for NoahLink Wireless devices served by the second-generation Nibelung
 * library, whose update files end in .img. The flow matches the .upd upgrade: check versions from
 * the facade and the shipped file, force-close the device, ask the first enumerated device whether
 * the file applies, then update and map progress codes. The difference lies in how the file
 * version is found: the full path goes to FirmwareHelpers.VerifyGetUpdateVersion instead of being
 * parsed from the name. Failures are logged and passed to the callback handler's UpgradeError
 * instead of being thrown from the returned task.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung2.CPD;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public sealed class NoahlinkWireless2MediumUpgrade : IMediumUpgrade
    {
        private ILoggerProvider loggerProvider;
        private INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade;
        private readonly ILogger logger;
        private const string NoahlinkWirelessFirmwareFileExtension = ".img";
        /// <summary>
        /// Path of this assembly; the firmware folder is looked up relative to its directory, so
        /// changing this value moves the search.
        /// </summary>
        internal string BasePath = typeof(NoahlinkWireless2MediumUpgrade).Assembly.Location;
        /// <summary>
        /// Assigned at the start of each upgrade run and read by UpdateUpgradeStatus and the catch
        /// blocks, so the latest handler receives every report.
        /// </summary>
        private IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler;

        public NoahlinkWireless2MediumUpgrade(INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade, ILoggerProvider loggerProvider)
        {
            this.loggerProvider = loggerProvider;
            this.noahLinkWirelessDriverFacade = noahLinkWirelessDriverFacade;
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        public void Dispose()
        {
        }

        /// <summary> Gets the medium upgrade information.</summary>
        /// <param name="mediumUpgradeInfo"> The medium upgrade information.</param>
        /// <returns> True if it succeeds, false if it fails.</returns>
        public bool GetMediumUpgradeInfo(out MediumUpgradeInfo mediumUpgradeInfo)
        {
            // A fresh info object is always returned through the out parameter, even when the
            // method returns false.
            var mInfo = new MediumUpgradeInfo();
            var retVal = false;
            var InfoDevice = noahLinkWirelessDriverFacade.ProgrammingDeviceInformation;
            if (InfoDevice is not null)
            {
                mInfo.CurrentVersion = InfoDevice.FirmwareVersionNumber;
                mInfo.SerialNumber = InfoDevice.SerialNumber;
                mInfo.NibelungDllVersion = GetNibelungDllVersion();

                var firmwareFile = FirmwareFilePath();
                if (!string.IsNullOrEmpty(firmwareFile))
                {
                    // The whole path is passed here, and a null result makes this method return
                    // false.
                    var firmwareFileVersion = GetFirmwareFileVersion(firmwareFile);
                    if (firmwareFileVersion is not null)
                    {
                        mInfo.AvailableVersion = firmwareFileVersion;
                        if ((mInfo.AvailableVersion is not null) && (mInfo.CurrentVersion is not null))
                        {
                            // Set only when both versions exist. Example: file 3.2.0 against
                            // device 3.1.4 gives true; device 3.2.0 gives false.
                            mInfo.CanBeUpgraded = mInfo.AvailableVersion > mInfo.CurrentVersion;
                        }
                        retVal = true;
                    }
                };
            }
            else
            {
                logger?.Error("Unable to get NoahlinkWireless firmware information.", nameof(GetMediumUpgradeInfo));
            }
            mediumUpgradeInfo = mInfo;
            return retVal;
        }

        /// <summary> Upgrades the medium.</summary>
        /// <param name="mediumUpgradeCallbackHandler"> The upgrade medium callback handler.</param>
        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler)
        {
            // Runs on the thread pool, and every exception is caught inside, so awaiting the
            // returned task never observes an upgrade failure.
            return Task.Run(async () =>
                                  {
                                      try
                                      {
                                          // Set first so that the error handlers and progress
                                          // mapping below reach the caller's handler.
                                          this.mediumUpgradeCallbackHandler = mediumUpgradeCallbackHandler;

                                          // Both outcomes that stop the upgrade throw
                                          // MediumException, which the outer catch turns into an
                                          // UpgradeError call with InvalidDfuState.
                                          if (GetMediumUpgradeInfo(out MediumUpgradeInfo mediumUpgradeInfo))
                                          {
                                              if (mediumUpgradeInfo.CanBeUpgraded == false)
                                              {
                                                  const string m = "Cannot upgrade firmware";
                                                  logger?.Debug(m, nameof(UpgradeMediumAsync));
                                                  throw new MediumException(ErrorId.InvalidDfuState, false, m);
                                              }
                                          }
                                          else
                                          {
                                              const string m = "Cannot read version info";
                                              logger?.Debug(m, nameof(UpgradeMediumAsync));
                                              throw new MediumException(ErrorId.InvalidDfuState, false, m);
                                          }

                                          // Closing happens only after the version checks pass and
                                          // before the enumerated device is fetched for the
                                          // update.
                                          await noahLinkWirelessDriverFacade
                                            .ForceCloseDeviceAsync(true)
                                            .ConfigureAwait(false);

                                          var enumeratedDevice = noahLinkWirelessDriverFacade.FirstEnumeratedDevice;
                                          if (enumeratedDevice is null)
                                          {
                                              throw new MediumException(ErrorId.InvalidDfuState, false, "Cannot upgrade firmware. Unable to find the first enumerated device");
                                          }

                                          // The directory is searched again, so the same
                                          // last-sorted .img file is expected to still be there.
                                          var updateFile = FirmwareFilePath();
                                          var shouldUpgradeFW = enumeratedDevice.ShouldUpdateFirmwareTo(updateFile);
                                          // When the device declines the file, the run ends with
                                          // no status or error sent to the handler.
                                          if (!shouldUpgradeFW)
                                              return; // upgrade not needed here eg: chirp-based upgrade device

                                          try
                                          {
                                              // The wrapper may be the second-generation device
                                              // adapter, whose DoUpdateFirmwareAsync returns the
                                              // library's update task.
                                              await enumeratedDevice.DoUpdateFirmwareAsync(updateFile, new UpdateUpgradeStatusCallbackWrapper(UpdateUpgradeStatus)).ConfigureAwait(false);
                                          }
                                          catch (Exception e)
                                          {
                                              // Any exception here is logged and rethrown as
                                              // MediumException carrying only the message, which
                                              // the outer catch reports.
                                              logger?.Error("Firmware update stopped.", e, nameof(UpgradeMediumAsync));
                                              throw new MediumException(ErrorId.InvalidDfuState, false, e.Message); // ErrorId --> temporary ErrorId but DfuState is no longer used
                                          }
                                      }
                                      catch (MediumException ex)
                                      {
                                          logger?.Error("Upgrade failed.", ex, nameof(UpgradeMediumAsync));
                                          this.mediumUpgradeCallbackHandler.UpgradeError(ex.BusinessErrorId, $"Upgrade failed: {ex.Message}");
                                      }
                                      catch (Exception ex)
                                      {
                                          logger?.Error("Upgrade medium failed.", ex, nameof(UpgradeMediumAsync));
                                          // A non-MediumException is reported with the text of
                                          // int.MinValue, -2147483648, as its error id.
                                          this.mediumUpgradeCallbackHandler.UpgradeError(int.MinValue.ToString(CultureInfo.InvariantCulture), $"Upgrade failed: {ex.Message}");
                                      }
                                  });

        }

        private string GetNibelungDllVersion()
        {
            try
            {
                // Version of the assembly holding the second-generation CPDevice type; any
                // exception while reading it gives null.
                return Assembly.GetAssembly(typeof(CPDevice)).GetName().Version.ToString();
            }
            catch
            {
                return null;
            }
        }

        private string FirmwareFilePath()
        {
            var assemblyPath = Path.GetDirectoryName(BasePath);
            var firmwareFileLocation = Path.Combine(assemblyPath, @"NoahLinkWireless\Firmware");

            string retVal = string.Empty;
            if (Directory.Exists(firmwareFileLocation))
            {
                var allfiles = Directory.GetFiles(firmwareFileLocation, "*" + NoahlinkWirelessFirmwareFileExtension).OrderBy(n => n).ToArray();
                if (allfiles.Length > 0)
                {
                    // Ordering is textual, so fw.3.10.img sorts before fw.3.9.img and the latter
                    // is chosen.
                    retVal = allfiles[^1]; //Select last in order
                }

                // More than one file is logged as an error but does not stop the upgrade; no
                // folder or no file gives an empty string.
                if (allfiles.Length > 1)
                {
                    logger?.Error("More than one firmware upgrade file found.", nameof(FirmwareFilePath));
                }
            }
            else
            {
                logger?.Error("No NoahlinkWireless firmware upgrade file found.", nameof(FirmwareFilePath));
            }
            return retVal;
        }

        private Version GetFirmwareFileVersion(string firmwareFile)
        {
            // Whatever VerifyGetUpdateVersion returns is used as is. A null result is logged with
            // the file path and leads GetMediumUpgradeInfo to report no available version.
            var retVal = FirmwareHelpers.VerifyGetUpdateVersion(firmwareFile);
            if (retVal is null)
            {
                logger?.Error($"Invalid update file: {firmwareFile}", nameof(GetFirmwareFileVersion));
            }
            return retVal;
        }

        /// <summary>
        /// Code 0 means Loading at the reported percentage, 1 means Loaded at 100, and negative
        /// codes mean LoadFailed at 0. Any other code is logged and not forwarded.
        /// </summary>
        private void UpdateUpgradeStatus(int percentage, int statusCode)
        {
            // see to Nibelung implementation Firmware.cs
            const int FW_UPDATE_PROGRESS = 0;
            const int FW_UPDATE_COMPLETE = 1;
            if (statusCode == FW_UPDATE_PROGRESS)
            {
                mediumUpgradeCallbackHandler.UpgradeStatusChanged(UpgradeStatus.Loading, percentage);
            }
            else if (statusCode == FW_UPDATE_COMPLETE)
            {
                mediumUpgradeCallbackHandler.UpgradeStatusChanged(UpgradeStatus.Loaded, 100);
            }
            // If statusCode is less than 0 the update is not complete.
            else if (statusCode < 0)
            {
                mediumUpgradeCallbackHandler.UpgradeStatusChanged(UpgradeStatus.LoadFailed, 0);
            }
            else
            {
                logger?.Error($"Unexpected Status code: {statusCode}", nameof(UpdateUpgradeStatus));
            }
        }
    }
}
