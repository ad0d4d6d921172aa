using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Protocol;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// The core chip accessor for NinjaGo meant for CL4 commands only!
    /// </summary>
    public interface ICoreChipAccessor : IDisposable
    {
        /// <summary>
        /// The COM port the chip accessor works on.
        /// </summary>
        string Port { get; }

        /// <summary>
        /// The programming protocol the chip accessor works on. Currently evaluated during chip accessor construction!
        /// </summary>
        ProgrammingProtocol ProgrammingProtocol { get; }

        /// <summary>
        /// The commands event factory provider.
        /// </summary>
        IHICommandEventFactoryProvider CommandEventFactoryProvider { get; }

        /// <summary>
        /// Initializes the chip accessor by opening a session and / or a transaction pipeline.
        /// </summary>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task InitializeAsync();

        /// <summary>
        /// Initializes the chip accessor minimal without verification of its state.
        /// Opens a session and if not in SOPI transaction pipelines are required, opens one as well.<para>&#160;</para>
        /// In some cases session and / or transaction pipeline open will keep instrument in backdoor / reset state. For instance on BinoMini charger,
        /// if HiApplication has not completed start-up or on Polaris where GPIOs have effect. In these cases Ninjago cannot determine the instrument's chip access readiness etc.,
        /// therefore Minimal is needed to open session.<para>&#160;</para>
        /// We should avoid keeping backdoor / reset active seen as it will prevent HiApplication from operating the instrument (the purpose of having an application in the first place).
        /// </summary>
        /// <remarks>Make sure you fully understand what you are doing when using this method!</remarks>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task InitializeMinimalAsync();

        /// <summary>
        /// Executes multiple HiCommands as one single execution event.
        /// </summary>
        /// <param name="commands">The array of HiCommands.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task ExecuteHICommandsAsync(params IHICommand[] commands);

        /// <summary>
        /// Resets the instrument with the selected reset type (see <see cref="ResetType"/>).
        /// </summary>
        /// <param name="resetType">The reset type to execute.</param>
        /// <param name="waitForInstrumentReady">Indicates if Ninjago should wait for the instrument to be ready (i.e. fw and app ready).</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task<bool> ResetInstrumentAsync(ResetType resetType = ResetType.SoftReset, bool waitForInstrumentReady = true);

        /// <summary>
        /// Identify the instrument's properties.
        /// </summary>
        /// <returns>Dictionary with the instrument's properties.</returns>
        Task<Dictionary<string, int>> IdentifyAsync();

        /// <summary>
        /// Retrieves detect (hiid, ssm, app state, etc.) information.
        /// </summary>
        /// <param name="detectInfo">Specify what kind of detect info to get.</param>
        /// <returns>Detect information.</returns>
        Task<DetectInformation> GetDetectInformationAsync(int detectInfo);

        /// <summary>
        /// Retrieves the instrument's service discovery.
        /// </summary>
        /// <returns>A collection service descriptions (= service id and protocol version / supported commands and events).</returns>
        Task<ICollection<ServiceInfo>> ServiceDiscovery();

        /// <summary>
        /// Closes the chip accessor by closing transaction pipelines and / or session.
        /// </summary>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task CloseAsync();

        /// <summary>
        /// Executes a detect info service command.
        /// </summary>
        /// <param name="command">The detect info service command.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task<IHICommand> ExecuteDetectHICommandAsync(IHICommand command);

        /// <summary>
        /// Gets the detect info service version.
        /// </summary>
        /// <returns>The detect info service version.</returns>
        Task<Version> GetDetectInfoServiceVersion();

        /// <summary>
        /// Set the keep alive timeout. Keep Alive period must be bigger than 1 sec.
        /// </summary>
        /// <param name="keepAlivePeriod">Keep alive period.</param>
        Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);

        /// <summary>
        /// Triggers waiting / verification that the instrument reports its dedicated state, until it is ready or until its state is known.
        /// This is dependent on whether <paramref name="throwsIfNotReady"/> is false or true, respectively; true is default.
        /// </summary>
        /// <param name="checkOptions">The options to verify (default is checking the complete state of the instrument).</param>
        /// <param name="throwsIfNotReady">Indicates whether to throw if not ready or the state has not been settled within the given timeout (default is true).</param>
        /// <param name="applicationTimeout">The application timeout for verifying the application ready state.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task<VerifyInstrumentResults> VerifyInstrumentReadyAsync(VerifyInstrumentOptions checkOptions = VerifyInstrumentOptions.All, bool throwsIfNotReady = true, int? applicationTimeout = null);

        /// <summary>
        /// Verifies the instrument's reported firmware image checksum. Only supported by CoreChipAccess for UTL protocol instruments.
        /// </summary>
        /// <param name="expectedChecksum">The expected firmware image checksum.</param>
        /// <param name="imageSize">Size of the image.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        /// <remarks>Internal use only.</remarks>
        Task VerifyImageChecksumAsync(uint expectedChecksum, uint imageSize);

        /// <summary>
        /// Event that is fired when the instrument sends any command.
        /// </summary>
        event EventHandler<EventDataReceivedEventArgs> OnDataReceived;

        /// <summary>
        /// Verifies the instrument's serial number by entering a controlled state.
        /// </summary>
        /// <param name="serialFormat">The instrument serial number format.</param>
        /// <param name="serialNumber">The instrument serial number.</param>
        /// <param name="isSessionRequired">A value that indicates whether a pre-established session is required or not.</param>
        /// <exception cref="NinjagoException">Thrown if the serial number differs from the instruments one.</exception>
        Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired);

        /// <summary>
        /// Change the current program.
        /// </summary>
        /// <param name="program">The program to change to.</param>
        /// <param name="options">Options to control the beeps, etc. during the change.</param>
        /// <returns>A task to track the asynchronous operation.</returns>
        Task ChangeProgramAsync(int program, ProgramChangeOptions options);

        /// <summary>
        /// Writes the result (variables) of the <paramref name="transactionVariables"/> to the instrument.
        /// Note: Beware when using this to write IO4+ End User Settings.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to be used in transaction.</param>
        /// <param name="transactionVariables">The variables to write in transaction. The <see cref="IVariable"/>s must have a value (<see cref="IVariable.HasValue()"/>).</param>
        /// <returns>An awaitable task to track the asynchronous operation.</returns>
        Task WriteAsync(CancellationToken cancellationToken, params IVariable[] transactionVariables);

        /// <summary>
        /// Writes the result (variables with value) of the <paramref name="transactionVariables"/> to the instrument and End User Settings (EUS) to the instrument.
        /// EUS are written first and transaction last to ensure that state decisions (e.g. do I need to dial?) are done correctly on fw when e.g. executing a prepare program.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to be used in transaction.</param>
        /// <param name="endUserSettings">The <see cref="EndUserSettings"/> to be written to NVRAM</param>
        /// <param name="transactionVariables">The variables to write in transaction. The <see cref="IVariable"/>s must have a value (<see cref="IVariable.HasValue()"/>).</param>
        Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] transactionVariables);

        /// <summary>
        /// Reads the value of the <paramref name="variables"/> from the instrument.<para></para>
        /// <c>Note: Value needs to be assigned to / retrieved from the given <paramref name="variables"/></c>
        /// </summary>
        /// <param name="variables">The variables to read values from. The <see cref="IVariable"/>s are updated with the value read from the instrument.</param>
        Task ReadAsync(params IVariable[] variables);

        /// <summary>
        /// Reads the value of the <paramref name="endUserSettings"/> (NVRAM) and the <paramref name="variables"/> from the instrument.<para></para>
        /// <c>Note: Value needs to be assigned to / retrieved from the given <paramref name="variables"/></c>
        /// </summary>
        /// <param name="endUserSettings">The <see cref="EndUserSettings"/> which are read from NVRAM memory</param>
        /// <param name="variables">The variables to read values from. The <see cref="IVariable"/>s are updated with the value read from the instrument.</param>
        Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);
        /// <summary>
        /// Reports which programming protocol, Aurora or UTL, the accessor uses. Unknown is
        /// possible before the state is known.
        /// </summary>
        ProgrammingProtocolVersions GetProgrammingProtocolVersion();
    }
}
