/*
 * Raises InSituStatusChanged with a measurement status and the session and port it concerns.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;

public interface IInSituEventCallbackHandler
{
    event EventHandler<InSituStatusChangedEventArgs> InSituStatusChanged;
    void RaiseStatusChange(MeasurementStatus measurementStatus, string sessionId, string port);
}
