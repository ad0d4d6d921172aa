/*
 * Runs firmware upgrades for first-generation NoahLink Wireless devices, whose update files end in
 * .upd. GetMediumUpgradeInfo compares the device's current version, read from the driver facade,
 * with a version parsed from the name of the firmware file shipped beside the assembly.
 * UpgradeMediumAsync repeats that check, force-closes the device and asks the first enumerated
 * device whether it wants the file. It then runs the update and turns each progress code into an
 * UpgradeStatus on the callback handler kept in a field. Failures do not escape the returned task;
 * they are logged and reported through UpgradeError.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Nibelung.CPD;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    public sealed class NoahlinkWireless1MediumUpgrade : IMediumUpgrade
    {
        /// <summary>
        /// Shared between UpgradeMediumAsync, its error handlers and UpdateUpgradeStatus; every
        /// progress report goes to whichever handler was assigned last.
        /// </summary>
        private IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler;
        private readonly INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade;
        private readonly ILogger logger;
        private const string NoahlinkWirelessFirmwareFileExtension = ".upd";
        /// <summary>
        /// Path of this assembly. FirmwareFilePath searches the NoahLinkWireless\Firmware folder
        /// beside it, so changing this value moves the search.
        /// </summary>
        internal string BasePath = typeof(NoahlinkWireless1MediumUpgrade).Assembly.Location;

        public NoahlinkWireless1MediumUpgrade(INoahLinkWirelessDriverFacade noahLinkWirelessDriverFacade, ILoggerProvider loggerProvider)
        {
            this.noahLinkWirelessDriverFacade = noahLinkWirelessDriverFacade;
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        public void Dispose()
        {
        }

        /// <summary> Upgrades the medium.</summary>
        /// <param name="mediumUpgradeCallbackHandler"> The upgrade medium callback handler.</param>
        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler)
        {
            // The whole sequence runs on the thread pool with every exception caught inside, so
            // the returned task completes normally even when the upgrade fails.
            return Task.Run(async () =>
                                  {
                                      try
                                      {
                                          // Must be set before any check, because the catch blocks
                                          // below and UpdateUpgradeStatus read the field, not the
                                          // parameter.
                                          this.mediumUpgradeCallbackHandler = mediumUpgradeCallbackHandler;

                                          // False means no device information, no firmware file or
                                          // an unreadable file version. True with CanBeUpgraded
                                          // false means the file is not newer than the device.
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

                                          // The device is closed through the facade only after
                                          // both version checks have passed, and before the device
                                          // is looked up for the update.
                                          await noahLinkWirelessDriverFacade
                                            .ForceCloseDeviceAsync(true)
                                            .ConfigureAwait(false);

                                          var enumeratedDevice = noahLinkWirelessDriverFacade.FirstEnumeratedDevice;
                                          if (enumeratedDevice is null)
                                          {
                                              throw new MediumException(ErrorId.InvalidDfuState, false, "Cannot upgrade firmware. Unable to find the first enumerated device");
                                          }

                                          // The folder is scanned again here, so the file used is
                                          // whichever sorts last at this moment.
                                          var updateFile = FirmwareFilePath();
                                          var shouldUpgradeFW = enumeratedDevice.ShouldUpdateFirmwareTo(updateFile);
                                          // Returning here reports nothing to the callback
                                          // handler; the run simply ends.
                                          if (!shouldUpgradeFW)
                                              return; // upgrade not needed here eg: chirp-based upgrade device

                                          // Any failure from the device update is logged and
                                          // rewrapped as a MediumException with InvalidDfuState.
                                          // The outer handler then reports it with that id and the
                                          // original message.
                                          try
                                          {
                                              await enumeratedDevice.DoUpdateFirmwareAsync(updateFile, new UpdateUpgradeStatusCallbackWrapper(UpdateUpgradeStatus)).ConfigureAwait(false);
                                          }
                                          catch (Exception e)
                                          {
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
                                          // Exceptions other than MediumException carry no
                                          // business id, so int.MinValue is sent as its invariant
                                          // text, -2147483648.
                                          this.mediumUpgradeCallbackHandler.UpgradeError(int.MinValue.ToString(CultureInfo.InvariantCulture), $"Upgrade failed: {ex.Message}");
                                      }
                                  });

        }

        /// <summary> Gets the medium upgrade information.</summary>
        /// <param name="mediumUpgradeInfo"> The medium upgrade information.</param>
        /// <returns> True if it succeeds, false if it fails.</returns>
        public bool GetMediumUpgradeInfo(out MediumUpgradeInfo mediumUpgradeInfo)
        {
            // CanBeUpgraded is assigned only when both versions are known; otherwise it keeps
            // whatever value a new MediumUpgradeInfo starts with.
            var mInfo = new MediumUpgradeInfo();
            bool retVal = false;
            var InfoDevice = noahLinkWirelessDriverFacade.ProgrammingDeviceInformation;
            if (InfoDevice is not null)
            {
                mInfo.CurrentVersion = InfoDevice.FirmwareVersionNumber;
                mInfo.SerialNumber = InfoDevice.SerialNumber;
                mInfo.NibelungDllVersion = GetNibelungDllVersion();

                var firmwareFile = FirmwareFilePath();
                if (!string.IsNullOrEmpty(firmwareFile))
                {
                    // Only the file name is passed, so dots in folder names cannot shift the
                    // parse.
                    var firmwareFileVersion = GetFirmwareFileVersion(Path.GetFileName(firmwareFile));
                    if (firmwareFileVersion is not null)
                    {
                        mInfo.AvailableVersion = firmwareFileVersion;
                        if ((mInfo.AvailableVersion is not null) && (mInfo.CurrentVersion is not null))
                        {
                            mInfo.CanBeUpgraded = (mInfo.AvailableVersion > mInfo.CurrentVersion);
                        }
                        // Success means a file version was parsed, even when the device's current
                        // version is null. Example: available 2.1.0 against current 2.0.5 gives
                        // CanBeUpgraded true, while equal versions give false.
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



        private string FirmwareFilePath()
        {
            var s = Path.GetDirectoryName(BasePath);
            var p = Path.Combine(s, @"NoahLinkWireless\Firmware");

            var firmwareFilePath = string.Empty;
            if (Directory.Exists(p))
            {
                // Files are sorted as text, not by version. With a.1.9.upd and a.1.10.upd, the
                // text order puts a.1.10.upd first, so a.1.9.upd is the last entry and is picked.
                var allfiles = Directory.GetFiles(p, "*" + NoahlinkWirelessFirmwareFileExtension).OrderBy(n => n).ToArray();
                if (allfiles.Length > 0)
                {
                    firmwareFilePath = allfiles[^1];
                }

                // Several files only produce a logged error and the last one is still returned. An
                // empty result means either no folder or no matching file.
                if (allfiles.Length > 1)
                {
                    logger?.Error("More than one firmware upgrade file found.", nameof(FirmwareFilePath));
                }
            }
            else
            {
                logger?.Error("No NoahlinkWireless firmware upgrade file found.", nameof(FirmwareFilePath));
            }
            return firmwareFilePath;
        }

        private Version GetFirmwareFileVersion(string firmwareFile)
        {
            Version retVal = null;
            // The version text runs from just after the first dot up to the extension. Example:
            // fw.1.2.3.upd has length 12 and idx is 3, so 12 - (3 + 4) = 5 characters give 1.2.3.
            // A name without any dot gives idx 0 and a null result.
            var idx = firmwareFile.IndexOf('.') + 1;
            if (idx > 0)
            {
                var verString = firmwareFile.Substring(idx, firmwareFile.Length - (idx + NoahlinkWirelessFirmwareFileExtension.Length));
                // Text that Version cannot parse leaves retVal null, which GetMediumUpgradeInfo
                // treats as a failure to read the available version.
                if (!Version.TryParse(verString, out retVal))
                {
                    logger?.Error("Unable to read NoahlinkWireless firmware version", nameof(GetFirmwareFileVersion));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Maps library status codes to the handler. Code 0 reports Loading with the given
        /// percentage, 1 reports Loaded at 100, and any negative code reports LoadFailed at 0.
        /// Other positive codes are only logged.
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

        private string GetNibelungDllVersion()
        {
            try
            {
                // Reads the version of the assembly that defines CPDevice; any failure while
                // reading it yields null instead of an exception.
                return Assembly.GetAssembly(typeof(CPDevice)).GetName().Version.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
