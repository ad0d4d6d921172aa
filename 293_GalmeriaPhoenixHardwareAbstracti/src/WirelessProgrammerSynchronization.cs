using Galmeria.Nebula.Programmer;

namespace Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManager
{
    /// <summary>
    /// Used to synchronize the WL Programmer initialization.
    /// </summary>
    internal class WirelessProgrammerSynchronization : IWirelessProgrammerSynchronization
    {
        /// <summary>
        /// Initialized flag.
        /// </summary>
        private volatile bool initialized;

        /// <summary>
        /// CosmosWL21WiPro WL Programmer Company Key.
        /// </summary>
        private const string CompanyKey = "COMPANY_KEY_PLACEHOLDER";

        /// <inheritdoc/>
        public void EnsureInitialized()
        {
            // Fast path without the lock once initialized; the flag is volatile so other threads
            // see the write.
            if (!initialized)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            lock (lockObject)
            {
                // Checked again under the lock so that concurrent callers set the filter only
                // once.
                if (!initialized)
                {
                    WirelessProgrammerManager.Instance.SetDeviceAcceptanceFilter(VendorId, CompanyKey, null, null);

                    // Set only after the filter call returns, so an exception leaves the flag
                    // false and a later call retries.
                    initialized = true;
                }
            }
        }

        /// <inheritdoc/>
        public bool Initialized => initialized;

        /// <summary>
        /// Vendor Id of Cosmos WL device.
        /// </summary>
        private static readonly ushort[] VendorId = { 6679, 11910 };

        private object lockObject = new object();
    }
}
