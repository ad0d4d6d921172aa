/*
 * Logs each status change and forwards it as an InSituStatusChanged event carrying the status,
 * session and port.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;
using Syrora.MpHal.LoggingInterface;

public class InSituEventCallbackHandler : IInSituEventCallbackHandler
{
    private readonly ILogger<InSituEventCallbackHandler> _logger;

    public InSituEventCallbackHandler(ILogger<InSituEventCallbackHandler> logger)
    {
        _logger = logger;

        _logger.LogTrace($"{nameof(InSituEventCallbackHandler)} constructed.");
    }

    public event EventHandler<InSituStatusChangedEventArgs> InSituStatusChanged;

    public void RaiseStatusChange(MeasurementStatus measurementStatus, string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(RaiseStatusChange)} called.", ("SessionID", sessionId), ("Port", port), ("MeasurementStatus", measurementStatus));
        // With no subscribers the null-conditional call does nothing. Otherwise the handlers run
        // synchronously on the caller's thread before RaiseStatusChange returns.
        InSituStatusChanged?.Invoke(this, new InSituStatusChangedEventArgs() { MeasurementStatus = measurementStatus, SessionId = sessionId, Port = port });
    }
}
