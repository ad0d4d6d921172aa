/*
 * Turns connection callbacks from the chip layer into .NET events for subscribers. Each callback
 * method hands the external callback wrapper a delegate, keyed by port, that builds the event
 * arguments and invokes the matching event. For every callback except CommunicationStatesChanged,
 * the delegate also writes a debug log line. The wrapper decides when the delegate runs. Without a
 * logger provider no logging happens.
 */
using System;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Map from ICommunicationController Callbacks to the actual EventHandlers
    /// </summary>
    public class HiConnectionEventCallbackHandler : IHiConnectionEventCallbackHandler
    {
        /// <summary>
        /// Null when the logger provider passed to the constructor was null; every use goes through
        /// ?.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Required: the constructor throws ArgumentNullException for null, unlike for the logger
        /// provider.
        /// </summary>
        private readonly IExternalCallbackWrapper externalCallbackWrapper;

        /// <summary>
        /// Create a new HiConnectionEventCallbackHandler.
        /// </summary>
        /// <param name="externalCallbackWrapper">The external callback wrapper used when raising events.</param>
        /// <param name="loggerProvider">The logger provider used when logging.</param>
        public HiConnectionEventCallbackHandler(IExternalCallbackWrapper externalCallbackWrapper, ILoggerProvider loggerProvider)
        {
            this.externalCallbackWrapper = externalCallbackWrapper ?? throw new ArgumentNullException(nameof(externalCallbackWrapper));
            // Named after the runtime type, so a derived handler logs under its own type name.
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <summary>
        /// Communication state has changed.
        /// </summary>
        public event EventHandler<CommunicationStatesChangedEventArgs> HiCommunicationStateChanged;

        /// <summary>
        /// Connection state has changed.
        /// </summary>
        public event EventHandler<ConnectionStateChangedEventArgs> HiConnectionStateChanged;

        /// <summary>
        /// Communication error occurred.
        /// </summary>
        public event EventHandler<CommunicationErrorEventArgs> HiCommunicationError;

        /// <summary>
        /// Program of connected instrument changed.
        /// </summary>
        public event EventHandler<ProgramChangedEventArgs> HiConnectionProgramChanged;

        /// <summary>
        /// BLE connection state has changed.
        /// </summary>
        public event EventHandler<BleConnectionStateChangedEventArgs> HiBleConnectionStateChanged;

        /// <summary>
        /// BLE bonding state has changed.
        /// </summary>
        public event EventHandler<BleBondingStateChangedEventArgs> HiBleBondingStateChanged;

        /// <inheritdoc />
        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        {
            // Keyed by port rather than by session id, so callbacks for different ports of one
            // session reach the wrapper under different keys.
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var connectionStateArgs = new ConnectionStateChangedEventArgs(sessionId, port, connectionState);
                // When nothing is subscribed the event is null and no handler runs, but the log
                // line below is still written.
                HiConnectionStateChanged?.Invoke(this, connectionStateArgs);

                // The message is passed as a lambda, not as a built string.
                // FormattableString.Invariant formats the values with the invariant culture, so
                // any culture-sensitive value reads the same on every machine.
                logger?.Debug(() => FormattableString.Invariant($"ConnectionStateChanged sent to client at sessionId: {sessionId}, port: {port}, state: {connectionState}"), caller: "ConnectionStateChanged");
            }, null);
        }

        /// <inheritdoc />
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var errorArgs = new CommunicationErrorEventArgs(sessionId, port, errorId, infoMessage, recoverable, additionalErrorInformation);
                HiCommunicationError?.Invoke(this, errorArgs);

                // additionalErrorInformation may be null; ?.ToString() then leaves that part of
                // the message empty.
                logger?.Debug(() => FormattableString.Invariant($"CommunicationError sent to client at sessionId: {sessionId}, port: {port}, errorId: {errorId}, infoMessage: {infoMessage}, recoverable: {recoverable}, additional info: {additionalErrorInformation?.ToString()}"), caller: "CommunicationError");
            }, null);
        }

        /// <inheritdoc />
        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
        {
            // Unlike the other callbacks, this delegate raises the event without writing a log
            // line.
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var communicationStateArgs = new CommunicationStatesChangedEventArgs(sessionId, port, communicationStates);
                HiCommunicationStateChanged?.Invoke(this, communicationStateArgs);
            }, null);
        }

        /// <inheritdoc />
        public void ProgramChanged(string sessionId, string port, string program)
        {
            // The program string is forwarded as the caller passed it, with no conversion.
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var programArgs = new ProgramChangedEventArgs(sessionId, port, program);
                HiConnectionProgramChanged?.Invoke(this, programArgs);

                logger?.Debug(() => FormattableString.Invariant($"ProgramChanged sent to client at sessionId: {sessionId}, port: {port}, program: {program}"), caller: "ProgramChanged");
            }, null);
        }

        /// <inheritdoc />
        public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
        {
            // The BLE connection state arrives already converted to BleConnectionState, so no
            // mapping happens here.
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var connectionStateArgs = new BleConnectionStateChangedEventArgs(sessionId, port, bleConnectionState);
                HiBleConnectionStateChanged?.Invoke(this, connectionStateArgs);

                logger?.Debug(() => FormattableString.Invariant($"BleConnectionStateChanged sent to client at sessionId: {sessionId}, port: {port}, New state: {bleConnectionState}"), caller: "BleConnectionStateChanged");
            }, null);
        }

        /// <inheritdoc />
        public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
        {
            externalCallbackWrapper.RaiseCallbacks(port, () =>
            {
                var bondingStateArgs = new BleBondingStateChangedEventArgs(sessionId, port, bondingState);
                // The log line runs after the event, so if a subscriber throws, no log line is
                // written for that callback.
                HiBleBondingStateChanged?.Invoke(this, bondingStateArgs);

                logger?.Debug(() => FormattableString.Invariant($"BleBondingStateChanged sent to client at sessionId: {sessionId}, port: {port}, New bonding state: {bondingState}"), caller: "BleBondingStateChanged");
            }, null);
        }
    }
}
