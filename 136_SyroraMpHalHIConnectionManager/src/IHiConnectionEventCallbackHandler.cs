/*
 * Declares a connection callback sink for instrument ports with six methods. Each method takes a
 * session id and a port plus one value for connection state, communication error, communication
 * states, program, BLE connection state or bonding state. Each method has an event with a matching
 * name and argument type for subscribers.
 */
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using System;

namespace Syrora.MpHal.HIConnectionManager;

public interface IHiConnectionEventCallbackHandler
{
    event EventHandler<CommunicationStatesChangedEventArgs> HiCommunicationStateChanged;
    event EventHandler<ConnectionStateChangedEventArgs> HiConnectionStateChanged;        
    event EventHandler<CommunicationErrorEventArgs> HiCommunicationError;        
    event EventHandler<ProgramChangedEventArgs> HiConnectionProgramChanged;        
    event EventHandler<BleConnectionStateChangedEventArgs> HiBleConnectionStateChanged;
    event EventHandler<BleBondingStateChangedEventArgs> HiBleBondingStateChanged;

    void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState);
    /// <summary>
    /// This method alone carries several payload values after the port: an error id, message text,
    /// a recoverable flag and an AdditionalErrorInformation object.
    /// </summary>
    void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation); 
    void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates);    
    void ProgramChanged(string sessionId, string port, string program);
    void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState);
    void BleBondingStateChanged(string sessionId, string port, BondingState bondingState);
}
