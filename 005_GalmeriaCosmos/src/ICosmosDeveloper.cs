namespace Galmeria.Cosmos
{
    /// <summary>
    /// HighQ application interface. An extended interface specific for the Lysis applications. It encapsules all interfaces required for HighQ developers.
    /// </summary>
    /// <remarks>
    /// Apart from Nautilus specifics all methods in this interface must have a timeout property.
    /// Base class support for timeout is provided by the interface methods.
    /// Note that the name of the method is post fixed with Async.
    /// </remarks>
    public interface ICosmosDeveloper
    {
        /// <summary>
        /// The Nautilus GPO interface.
        /// </summary>
        IDeveloperNautilusGpio GetNautilusGpio { get; }

        /// <summary>
        /// The CEV Input and output control interface.
        /// </summary>
        IDeveloperInputOutput GetInputOutput { get; }

        /// <summary>
        /// The CEV boot procedure control interface.
        /// </summary>
        IDeveloperBoot GetBoot { get; }

        /// <summary>
        /// The control interface for Codec on the DEC03 board.
        /// </summary>
        IDeveloperCodec GetCodec { get; }

        /// <summary>
        /// The interface to control the physical buttons on the device.
        /// </summary>
        IDeveloperButton GetButton { get; }

        /// <summary>
        /// The interface specific for the DSP therapy program.
        /// </summary>
        IDeveloperDspControl GetDspControl { get; }

        /// <summary>
        /// The interface specific for diagnostics in the DSP therapy program.
        /// </summary>
        IDeveloperDiagnostics GetDiagnostics { get; }

        /// <summary>
        /// The interface to retrieve trace from the embedded system.
        /// </summary>
        IDeveloperTextStream GetTextStream { get; }

        /// <summary>
        /// The interface to configure audio
        /// </summary>
        IDeveloperAudioConfiguration GetAudioConfiguration { get; }

        /// <summary>
        /// The interface to obtain device log data.
        /// </summary>
        IDeveloperDebugLog GetDebugLog { get; }

        /// <summary>
        /// The interface to control the Bluetooth interface.
        /// </summary>
        IDeveloperBluetooth GetBluetooth { get; }

        /// <summary>
        /// The interface to control the Aurora RF testing
        /// </summary>
        IDeveloperAuroraRFTest GetAuroraRFTest { get; }

        /// <summary>
        /// The interface to control the charger
        /// </summary>
        IDeveloperCharger GetCharger { get; }

        /// <summary>
        /// The product support interface
        /// </summary>
        IDeveloperProductSupport GetProductSupport { get; }

        /// <summary>
        /// ReconnectNotification.
        /// </summary>
        void ReconnectNotification();
    }
}
