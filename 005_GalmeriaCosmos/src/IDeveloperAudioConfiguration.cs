using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The interface for configuring analog HiOut audio. Defaults for configuration are selected from the device type information - i.e. the HiOut configuration is based on the type of device.
    /// </summary>
    public interface IDeveloperAudioConfiguration
    {
        /// <summary>
        /// Apply a new audio configuration.
        /// </summary>
        /// <param name="AudioConfiguration">The audio configuration to apply.</param>
        /// <returns> True if success</returns>
        bool ApplyAudioConfiguration( CACConfig AudioConfiguration );

        /// <summary>
        /// Reset the audio configuration defaults obtained from the device type information to the device
        /// </summary>
        /// <returns>True is success</returns>
        bool ResetAudioConfiguration();
        
        /// <summary>
        /// Register delegate for receiving info about status of writes to firmware (1:sending, 2:done, 3:error)
        /// </summary>
        /// <param name="WriteStatusDelegate">Delegate used by getfhcwriter to give info about status of writes </param>
        void SetWriteStatusDelegate(WriteStatusDelegateType WriteStatusDelegate);

        /// <summary>
        /// Close all the Serial interfaces
        /// </summary>
        /// <returns></returns>
        bool CloseInterfaces();
    }
}
