/*
 * Supplies shared behaviour for medium controllers that subclasses complete. Initialization runs a
 * subclass hook, registers the controller for USB detection, then runs a second hook, and disposal
 * removes that registration again. Scanning reports two fixed ports, and software protocol names
 * map to hardware protocol names. The base upgrade reports an error through the callback instead
 * of upgrading, and an availability flag starts true until SetAvailabilityAsync changes it.
 */
using Syrora.MpHal.LoggingInterface;

using static System.FormattableString;

namespace Syrora.MpHal.MediumService.Common
{
    public abstract class ExtendedMediumController : MediumControllerBase, IExtendedMediumController
    {
        public bool IsMediumAvailable { get; private set; } = true;

        protected ExtendedMediumController(ILoggerProvider loggerProvider)
            : base(loggerProvider)
        {
        }

        /// <summary>
        /// The subclass setup finishes before the controller joins USB detection, and
        /// InitializeSpecificAfterAsync runs only after that registration.
        /// </summary>
        public override async Task InitializeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default)
        {
            await InitializeSpecificBeforeAsync(mediumConnection, properties).ConfigureAwait(false);
            MediumDetectionBase.SubscribeUsbDetectEvent(this);
            await InitializeSpecificAfterAsync().ConfigureAwait(false);
        }

        protected abstract Task InitializeSpecificBeforeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties);

        protected virtual Task InitializeSpecificAfterAsync()
            => Task.CompletedTask;

        public override bool SupportsHighSpeed => true;

        protected void ClearMediumProperties()
        {
            mediumProperties.Clear();
        }

        public virtual void Initialize(ulong port)
        {
        }

        public override async Task StartScanningAsync(
            IPortEnumerationCallback callback,
            InstrumentScanMode scanMode = InstrumentScanMode.Default,
            CancellationToken token = default,
            string[]? knownBlePorts = null
            )
        {
            // Reports ports "0" and "1" in that order, each with an empty second argument; a
            // TaskCanceledException from the callback ends the scan quietly, so if reporting "0"
            // is cancelled, port "1" is never reported.
            try
            {
                await callback.PortDetected("0", string.Empty).ConfigureAwait(false);
                await callback.PortDetected("1", string.Empty).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public virtual string MediumHardwareProtocol(string mediumSoftwareProtocol)
        {
            // Matching ignores case, so "pif2" gives "IIC" and "Ble" gives "BLE"; any other name
            // throws NotSupportedException.
            switch (mediumSoftwareProtocol.ToUpperInvariant())
            {
                case "PIF2":
                    return "IIC";
                case "BLE":
                    return "BLE";
                default:
                    throw new NotSupportedException(Invariant($"{mediumSoftwareProtocol} is not supported!"));
            }
        }

        public virtual Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string mediumType)
        {
            // The base version reports error code "1" to the handler and completes at once.
            mediumUpgradeCallbackHandler.UpgradeError("1", Invariant($"The medium {mediumType} can not be upgraded from the fitting application"));
            return Task.CompletedTask;
        }

        public virtual Task SetAvailabilityAsync(bool value)
        {
            IsMediumAvailable = value;
            return Task.CompletedTask;
        }

        public abstract Task<ICollection<IDictionary<string, string>>> DetectProgrammingDeviceAsync(bool onlyFirstInstance, CancellationToken cancellationToken);

        protected override void Dispose(bool disposing)
        {
            // The unsubscribe is unconditional and comes after the base disposal, so the
            // controller leaves USB detection even when disposing is false.
            base.Dispose(disposing);
            MediumDetectionBase.UnsubscribeUsbDetectEvent(this);
        }
    }
}
