namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.BusinessLogic.CoreDump;
    using Galmeria.Phoenix.HalDataTypes;

    /// <summary>
    /// Provides high-level management of reading core dump and hiid.
    /// </summary>
    /// <remarks>
    /// The core dump manager is convenient to use from within the Hal. If this interface
    /// needs functionality exposed to the business logic, consider using the
    /// <see cref="ICoreDumpLoggingFacade"/> WCF interface instead.
    /// </remarks>
    public interface ICoreDumpManager
    {
        /// <summary>
        /// Read core dump info from the active instrument connection.
        /// </summary>
        /// <param name="sessionId">Connection session identifier.</param>
        /// <param name="port">Instrument port.</param>
        /// <returns>Instrument core dump info.</returns>
        Task<CoreDumpMetadata> GetCoreDumpInfoAsync(string sessionId, string port);

        /// <summary>
        /// Read raw core dump data from the active instrument connection.
        /// </summary>
        /// <param name="sessionId">Connection session identifier.</param>
        /// <param name="port">Instrument port.</param>
        /// <param name="coreDumpIds">Each identifier represents a class from which a core dump is to be read.</param>
        /// <returns>An array of raw core dump data.</returns>
        Task<RawCoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds);

        /// <summary>
        /// Converts a <see cref="HiidData"/> instance to a JSON string.
        /// </summary>
        /// <param name="hiidData">Decoded HIID.</param>
        /// <param name="indented">Whether the output should be indented.</param>
        /// <returns>Instrument HIID data.</returns>
        string ConvertToJson(HiidData hiidData, bool indented = false);

        /// <summary>
        /// Converts raw HIID binary data to a JSON string.
        /// </summary>
        /// <param name="hiidVersion">HIID version.</param>
        /// <param name="esPlatformTargetUid">Target unique identifier for the ES.Platform target file used.</param>
        /// <param name="hiidData">Binary HIID data.</param>
        /// <param name="indented">Whether the output should be indented.</param>
        /// <returns>Instrument HIID data.</returns>
        string TranslateHiidData(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false);

        /// <summary>
        /// Converts raw HIID binary data and core dump binary data to JSON strings.
        /// </summary>
        /// <param name="hiidJson">Instrument HIID (JSON format).</param>
        /// <param name="esPlatformTargetUid">Target unique identifier for the ES.Platform target file.</param>
        /// <param name="coreDumpData">Instrument core dump (binary format).</param>
        /// <param name="valueFormat">Whether values in the output should include unit and value, or only the value.</param>
        /// <param name="indented">Whether the output should be indented.</param>
        /// <returns>Tuple with instrument core dump translated JSON string and translated core dump warnings.</returns>
        (string translatedCoreDumpJson, string translatedCoreDumpWarnings) TranslateCoreDump(string hiidJson, int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.UnitAndValue, bool indented = false);

        /// <summary>
        /// Acquires the HIID data for the specified connection session and port as a JSON string.
        /// </summary>
        /// <remarks>
        /// Uses the instance of HIID that is currently loaded in memory.
        /// </remarks>
        /// <param name="sessionId">Connection session identifier.</param>
        /// <param name="port">Instrument port.</param>
        /// <returns>JSON data containing HIID.</returns>
        string GetHiidDataAsJson(string sessionId, string port);

        /// <summary>
        /// Acquires the target unique identifier for the ES.Platform target used by the specified connection session and port.
        /// </summary>
        /// <param name="sessionId">Connection session identifier.</param>
        /// <param name="port">Instrument port.</param>
        /// <returns>Target unique identifier for the ES.Platform target file.</returns>
        int GetEsPlatformTargetUid(string sessionId, string port);
    }
}
