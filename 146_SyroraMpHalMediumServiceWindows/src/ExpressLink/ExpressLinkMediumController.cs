/*
 * Drives an ExpressLink wired programming device through an injected driver facade, on top of the
 * shared extended medium controller logic. Initialization resets and reloads the medium properties
 * and keeps the I2C timeout for port controllers created later. It then sends the programming
 * speed to the device and rejects any medium type other than ExpressLink or any protocol other
 * than IIC. Later property updates resend the speed only when it changes. Every port controller
 * shares the same facade and the timeout read at initialization.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink
{
    internal class ExpressLinkMediumController : ExtendedMediumController
    {
        private readonly IExpressLinkDriverFacade driverFacade;
        /// <summary>
        /// Default I2C timeout until InitializeSpecificBeforeAsync replaces it with the I2CTimeout
        /// property; port controllers copy the value when created, so a change reaches only those
        /// created afterwards.
        /// </summary>
        private int i2CTimeout = 1800;

        public ExpressLinkMediumController(IExpressLinkDriverFacade driverFacade, ILoggerProvider loggerProvider)
            : base(loggerProvider) => this.driverFacade = driverFacade;

        #region Public methods - overrides

        protected override Task InitializeSpecificBeforeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties)
        {
            Logger?.Debug("Initialize medium ....", nameof(InitializeSpecificBeforeAsync));

            ClearMediumProperties();
            // Calls the base version directly so this class's speed-change handling is skipped,
            // and the speed is sent once below instead; the lookups that follow read I2CTimeout,
            // ProgrammingSpeed, ProgrammingMediumType and Protocol from the stored properties.
            base.UpdateMediumProperties(properties.ToArray());

            this.i2CTimeout = this.MediumProperties["I2CTimeout"].ValueTyped<int>();

            var programmingSpeed = this.MediumProperties["ProgrammingSpeed"].ValueTyped<int>();
            // The speed command reaches the device before the medium type and protocol checks, so
            // it is sent even when initialization then fails.
            SetProgrammingSpeed(programmingSpeed);

            var mediumType = this.MediumProperties["ProgrammingMediumType"].ValueTyped<string>();
            if (string.IsNullOrEmpty(mediumType) || mediumType.ToUpperInvariant() != "EXPRESSLINK")
            {
                throw new ArgumentException("Wrong medium or no medium specified in mediumProperties");
            }
            var protocol = MediumHardwareProtocol(this.MediumProperties["Protocol"].ValueTyped<string>());
            if (string.IsNullOrEmpty(protocol) || protocol != "IIC")
            {
                throw new NotSupportedException($"{protocol} is not supported by ExpressLink");
            }

            return Task.CompletedTask;
        }

        public override Task CloseAsync()
        {
            this.driverFacade.CloseMedium();

            return Task.FromResult(true);
        }

        /// <summary>
        /// Open only when the base class reports the medium available and the driver reports an
        /// open connection.
        /// </summary>
        public override Task<bool> GetIsOpenAsync() => Task.FromResult(IsMediumAvailable && this.driverFacade.IsOpen);

        public override async Task SetAvailabilityAsync(bool value)
        {
            await base.SetAvailabilityAsync(value).ConfigureAwait(false);
            // Flags the driver for reinitialization after every availability change, whether the
            // medium became available or not.
            this.driverFacade.MediumNeedsInitialization();
        }

        public override Task<ICollection<IDictionary<string, string>>> DetectProgrammingDeviceAsync(
            bool onlyFirstInstance, CancellationToken cancellationToken)
        {
            ICollection<IDictionary<string, string>> result = new Collection<IDictionary<string, string>>();
            try
            {
                var detectionInformation = this.driverFacade.GetVersion();

                // An empty version dictionary leaves the result empty; otherwise the fixed
                // capabilities of this wired medium are added to that same dictionary, which
                // becomes the single entry returned.
                if (detectionInformation.Count > 0)
                {
                    detectionInformation.Add("SupportsWireless", "False");
                    detectionInformation.Add("SupportsWired", "True");
                    detectionInformation.Add("ProgrammingMediumType", "ExpressLink");
                    detectionInformation.Add("MaximumPackageSize", "254");
                    result.Add(detectionInformation);
                }
            }
            catch (MediumException mediumException)
            {
                // A missing device is only logged and yields an empty collection rather than an
                // error.
                Logger?.Debug(
                    "ExpressLink not found! Application does nothing to handle this!\r\n{0}",
                    new object[] { mediumException },
                    nameof(DetectProgrammingDeviceAsync));
            }

            return Task.FromResult(result);
        }

        public override void CheckMediumVersion()
        {
            try
            {
                var mediumVersion = this.driverFacade.ReadMediumVersion();
                // Characters 2-3 and 4-5 are read as hex, and the first pair divided by ten gives
                // major.minor; for example "2F" is 47, giving 4.7, and "07" gives 7, so the
                // version reads "4.7.7".
                var versionMajor = int.Parse(mediumVersion.AsSpan(2, 2).ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 10.0;
                var versionMinor = int.Parse(mediumVersion.AsSpan(4, 2).ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var currentVersion = versionMajor.ToString("0.0", CultureInfo.InvariantCulture) + "." + versionMinor.ToString(CultureInfo.InvariantCulture);

                // Versions are compared as ordinal strings: below 4.7.7, or from 5.0.0 up to but
                // not including 6.0.0, counts as too old.
                if (string.Compare(currentVersion, "4.7.7", StringComparison.OrdinalIgnoreCase) < 0 ||
                    (string.Compare(currentVersion, "5.0.0", StringComparison.OrdinalIgnoreCase) >= 0 && string.Compare(currentVersion, "6.0.0", StringComparison.OrdinalIgnoreCase) < 0))
                {
                    throw new MediumException(ErrorId.MediumFirmwareVersionTooOld, false, FormattableString.Invariant($"EXPRESSlink firmware version is too old (current version is {currentVersion})"));
                }
            }
            catch (Exception exception)
            {
                // Any failure, including the too-old exception above, is rewrapped here as a
                // MediumException with the original message, and the original exception is kept as
                // the inner exception.
                throw new MediumException(exception.Message, exception);
            }
        }

        public override void UpdateMediumProperties(params MediumProperty[] properties)
        {
            // Check if the programming speed has been updated:
            var toUpdateProgrammingSpeed = properties.SingleOrDefault(p => p.Name == "ProgrammingSpeed");
            // The SingleOrDefault above throws when the update holds more than one
            // ProgrammingSpeed entry; with none, the device speed is left alone.
            if (toUpdateProgrammingSpeed != null)
            {
                // The command is sent when no speed is stored yet or the stored property differs
                // under !=; in the first case existing is null, so the log reports the old speed
                // as 0.
                if (!this.MediumProperties.TryGetValue("ProgrammingSpeed", out var existing) || existing != toUpdateProgrammingSpeed)
                {
                    var existingSpeed = existing?.ValueTyped<int>() ?? 0;
                    var updatedSpeed = toUpdateProgrammingSpeed.ValueTyped<int>();
                    SetProgrammingSpeed(updatedSpeed);
                    Logger?.Info("ExpressLink speed changed from {0} to {1}.", new object[] { existingSpeed, updatedSpeed }, nameof(UpdateMediumProperties));
                }
            }

            // The base update runs after the device command, so a failed speed change throws
            // before the new properties are stored.
            base.UpdateMediumProperties(properties);
        }

        private void SetProgrammingSpeed(int configuredProgrammingSpeed)
        {
            try
            {
                var programmingSpeed = configuredProgrammingSpeed;
                int maxSpeedByte = 0x10;

                // Override the programming speed if configured in the application settings.
                var strProgrammingSpeed = ConfigurationManager.AppSettings["ExpressLinkSpeed"];
                // An ExpressLinkSpeed app setting that parses as an integer takes precedence over
                // the property value.
                if (!string.IsNullOrEmpty(strProgrammingSpeed) && int.TryParse(strProgrammingSpeed, out var programSpeed))
                {
                    programmingSpeed = programSpeed;
                }

                // Only set speed to a known combination of speed and input clock better than HW default:
                if (programmingSpeed >= 192000)
                {
                    maxSpeedByte = 0x01;
                }
                else if (programmingSpeed >= 156000)
                {
                    maxSpeedByte = 0x02;
                }
                else if (programmingSpeed >= 122000)
                {
                    maxSpeedByte = 0x03;
                }
                else if (programmingSpeed >= 106000)
                {
                    maxSpeedByte = 0x04;
                }
                else if (programmingSpeed >= 74000)
                {
                    maxSpeedByte = 0x07;
                }
                else if (programmingSpeed >= 69000)
                {
                    maxSpeedByte = 0x08;
                }
                else if (programmingSpeed >= 63000)
                {
                    maxSpeedByte = 0x09;
                }
                else if (programmingSpeed >= 60000)
                {
                    maxSpeedByte = 0x0A;
                }

                // Higher speeds map to smaller bytes, and anything below 60000 keeps 0x10; for
                // example 100000 matches the 74000 branch and gives the command "0307".
                var sendSetSpeedCommand = string.Format(CultureInfo.InvariantCulture, "03{0:X2}", maxSpeedByte);

                this.driverFacade.SendProgrammerCommand_Hex(ExpressLinkCommand.SetProgrammingSpeed, 0x10, false, sendSetSpeedCommand);
            }
            catch (Exception e)
            {
                throw new MediumException("Could not set the EXPRESSlink medium's programming speed.", e);
            }
        }

        /// <summary>
        /// Each call builds a new port controller that shares this controller, the driver facade
        /// and the current I2C timeout.
        /// </summary>
        protected override Task<IMediumPortController> CreatePortControllerAsync(string port) =>
            Task.FromResult<IMediumPortController>(new ExpressLinkMediumPortController(this, port, this.driverFacade, this.i2CTimeout));

        #endregion
    }
}
