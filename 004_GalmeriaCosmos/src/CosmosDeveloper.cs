/*
 * Provides a base for developer access to a device in which every interface getter returns null
 * and the reconnect hook does nothing. A derived class overrides just the getters for interfaces
 * its device supports, so a caller receives null for any other interface and must check each
 * result before use.
 */
namespace Galmeria.Cosmos
{
    /// Baseclass for ICosmosDeveloper implementations.
    /// It contains the foundation to interact with a CSR device based on the
    /// Cosmos Developer Interfaces.
    public abstract class CosmosDeveloper : ICosmosDeveloper
    {
        /// <summary>
        /// Force a reconnect event
        /// </summary>
        public virtual void ReconnectNotification()
        {
        }

        #region Developer interfaces access
        /// <summary>
        /// Null here means the interface is unavailable; an overriding class returns an instance
        /// instead.
        /// </summary>
        public virtual IDeveloperAudioConfiguration GetAudioConfiguration
        {
            get { return null; }
        }
        public virtual IDeveloperAuroraRFTest GetAuroraRFTest
        {
            get { return null; }
        }
        public virtual IDeveloperBluetooth GetBluetooth
        {
            get { return null; }
        }
        public virtual IDeveloperBoot GetBoot
        {
            get { return null; }
        }
        public virtual IDeveloperButton GetButton
        {
            get { return null; }
        }
        public virtual IDeveloperCharger GetCharger
        {
            get { return null; }
        }

        public virtual IDeveloperCodec GetCodec
        {
            get { return null; }
        }

        /// <summary>
        /// Same null default as above, so a null result cannot tell a caller whether the device
        /// lacks a debug log or the derived class omits it.
        /// </summary>
        public virtual IDeveloperDebugLog GetDebugLog
        {
            get { return null; }
        }

        public virtual IDeveloperDiagnostics GetDiagnostics
        {
            get { return null; }
        }

        public virtual IDeveloperDspControl GetDspControl
        {
            get { return null; }
        }

        public virtual IDeveloperInputOutput GetInputOutput
        {
            get { return null; }
        }

        public virtual IDeveloperNautilusGpio GetNautilusGpio
        {
            get { return null; }
        }

        public virtual IDeveloperTextStream GetTextStream
        {
            get { return null; }
        }

        public virtual IDeveloperProductSupport GetProductSupport
        {
            // Product support also defaults to null, so overriding this getter is the only way a
            // derived class exposes it.
            get { return null; }
        }
        #endregion //Developer interfaces access
    }
}
