/*
 * Exposes in-situ audiometry per session and port by keeping one controller for each active pair
 * in a concurrent dictionary. Activation creates and activates a controller before storing it.
 * Every other call looks the controller up and forwards to it, throwing ArgumentException when the
 * pair was never activated or has been removed. Deactivation removes the entry before deactivating
 * the controller.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

public sealed class InSituAudiometryManager : IInSituAudiometryManager
{
    private readonly IInSituControllerFactory _controllerFactory;
    /// <summary>
    /// Keyed by GetKey; for example, session "s1" and port "Left" give "s1/Left".
    /// </summary>
    private readonly ConcurrentDictionary<string, IInSituController> _controllers;
    private readonly IInSituEventCallbackHandler _eventCallbackHandler;
    private readonly ILogger<InSituAudiometryManager> _logger;

    public InSituAudiometryManager(IInSituControllerFactory controllerFactory, IInSituEventCallbackHandler eventCallbackHandler, ILogger<InSituAudiometryManager> logger)
    {
        _logger = logger;
        _controllerFactory = controllerFactory;
        _eventCallbackHandler = eventCallbackHandler;
        _controllers = new ConcurrentDictionary<string, IInSituController>();

        _logger.LogTrace($"{nameof(InSituAudiometryManager)} constructed.");
    }

    public async Task ActivateInSituAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(ActivateInSituAsync)} ({sessionId}, {port}) called.");
        // The controller is stored only after ActivateAsync completes, so a failed activation
        // leaves no entry and later calls for the pair throw ArgumentException.
        var controller = _controllerFactory.Create(sessionId, port);
        await controller.ActivateAsync().ConfigureAwait(false);
        // If the key is already present, TryAdd keeps the existing controller and this newly
        // activated one is not stored.
        _controllers.TryAdd(GetKey(sessionId, port), controller);
        _logger.LogTrace($"{nameof(ActivateInSituAsync)} ({sessionId}, {port}) done.");
    }

    public async Task DeactivateInSituAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(DeactivateInSituAsync)} ({sessionId}, {port}) called.");
        var controller = GetController(sessionId, port);
        // This overload removes the entry only while it still maps to this controller. It runs
        // before DeactivateAsync, so the entry is gone even if deactivation throws.
        _ = _controllers.TryRemove(KeyValuePair.Create(GetKey(sessionId, port), controller));
        await controller.DeactivateAsync().ConfigureAwait(false);

        _logger.LogTrace($"{nameof(DeactivateInSituAsync)} ({sessionId}, {port}) done.");
    }

    public Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(GetBackgroundNoiseLevelAsync)} ({sessionId}, {port}) called.");
        return GetController(sessionId, port).GetBackgroundNoiseLevelAsync();
    }

    /// <summary>
    /// Tone and talk-over calls are forwarded unchanged; the controller's current state decides
    /// whether they run or throw InvalidOperationException.
    /// </summary>
    public Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartPureToneAsync)} ({sessionId}, {port}, {signalLevel}, {frequency}) called.");
        return GetController(sessionId, port).StartPureToneAsync(signalLevel, frequency);
    }

    public Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartPulsedTonesAsync)} ({sessionId}, {port}, {signalLevel}, {frequency}) called.");
        return GetController(sessionId, port).StartPulsedTonesAsync(signalLevel, frequency);
    }

    public Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartSinglePulsedToneAsync)} ({sessionId}, {port}, {signalLevel}, {frequency}) called.");
        return GetController(sessionId, port).StartSinglePulsedToneAsync(signalLevel, frequency);
    }

    public Task StopTonesAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(StopTonesAsync)} ({sessionId}, {port}) called.");
        return GetController(sessionId, port).StopTonesAsync();
    }

    public Task StartTalkOverAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(StartTalkOverAsync)} ({sessionId}, {port}) called.");
        return GetController(sessionId, port).StartTalkOverAsync();
    }

    public Task StopTalkOverAsync(string sessionId, string port)
    {
        _logger.LogTrace($"{nameof(StopTalkOverAsync)} ({sessionId}, {port}) called.");
        return GetController(sessionId, port).StopTalkOverAsync();
    }

    private static string GetKey(string sessionId, string port)
    {
        return $"{sessionId}/{port}";
    }

    /// <summary>
    /// Lookup used by every call except activation. The key is passed as the exception's parameter
    /// name, so the exception identifies the failing pair.
    /// </summary>
    private IInSituController GetController(string sessionId, string port)
    {
        var key = GetKey(sessionId, port);
        if (_controllers.TryGetValue(key, out var controller))
        {
            return controller;
        }

        throw new ArgumentException("Session/Port not active for InSitu", key);
    }
}
