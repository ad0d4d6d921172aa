/*
 * Turns a raw intent from the watch, an integer type plus a JSON payload, into a typed request and
 * hands it to the matching handler. DispatchIntent casts the number to IntentType,
 * ParseAndHandleIntent picks the intent class to deserialize, an extension method converts it into
 * a request, and the handler's TryHandle runs it. Two types, disable remote mic and refresh,
 * ignore the payload and build an empty request. Errors raised while parsing are logged rather
 * than rethrown, so they do not reach the caller.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.Encoding;
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Module.WatchIntegration.Core.Logs;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Module.WatchIntegration.Core.Volume;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public sealed class WatchIntentDispatcher : IWatchIntentDispatcher
{
    private IAppLogger<WatchIntentDispatcher> logger;
    private IJsonDeserializer jsonDeserializer;
    /// <summary>
    /// One handler per supported IntentType, injected by the container; apart from these, the
    /// logger and the deserializer, the dispatcher holds no state.
    /// </summary>
    private IWatchIntentHandler<ChangeVolumeRequest> upToChangeVolumeHandler;
    private IWatchIntentHandler<ChangeMuteRequest> upToMuteHandler;
    private IWatchIntentHandler<ChangeProgramRequest> upToChangeProgramHandler;
    private IWatchIntentHandler<ChangeSoundBoosterRequest> upToChangeSoundBoosterHandler;
    private IWatchIntentHandler<DisableRemoteMicRequest> upToDisableRemoteMicHandler;
    private IWatchIntentHandler<RefreshWatchAppStateRequest> upToRefreshWatchAppStateHandler;
    private IWatchIntentHandler<AddLogRequest> upToAddLogHandler;

    public WatchIntentDispatcher(
        IAppLogger<WatchIntentDispatcher> logger,
        IJsonDeserializer jsonDeserializer,
        IWatchIntentHandler<ChangeVolumeRequest> changeVolumeHandler,
        IWatchIntentHandler<ChangeMuteRequest> muteHandler,
        IWatchIntentHandler<ChangeProgramRequest> changeProgramHandler,
        IWatchIntentHandler<ChangeSoundBoosterRequest> changeSoundBoosterHandler,
        IWatchIntentHandler<DisableRemoteMicRequest> disableRemoteMicHandler,
        IWatchIntentHandler<RefreshWatchAppStateRequest> refreshWatchAppStateHandler,
        IWatchIntentHandler<AddLogRequest> addLogHandler
    )
    {
        this.logger = logger;
        this.jsonDeserializer = jsonDeserializer;
        
        this.upToChangeVolumeHandler = changeVolumeHandler;
        this.upToMuteHandler = muteHandler;
        this.upToChangeProgramHandler = changeProgramHandler;
        this.upToChangeSoundBoosterHandler = changeSoundBoosterHandler;
        this.upToDisableRemoteMicHandler = disableRemoteMicHandler;
        this.upToRefreshWatchAppStateHandler = refreshWatchAppStateHandler;
        this.upToAddLogHandler = addLogHandler;
    }

    /// <summary>
    /// Exceptions thrown synchronously while casting, deserializing or starting a handler are
    /// caught and logged, and a completed task is returned instead; a task that faults later is
    /// returned as is and is not caught here.
    /// </summary>
    public Task DispatchIntent(int intentType, string intentPayload)
    {
        try
        {
            // Casting an int to an enum never throws, so numbers with no matching case reach the
            // default branch below.
            return ParseAndHandleIntent((IntentType)intentType, intentPayload);
        }
        catch (Exception e)
        {
            this.logger.Error(e, "Couldn't handle intent of type number: {intentType}", intentType);
        }
        return Task.CompletedTask;
    }

    private Task ParseAndHandleIntent(IntentType intentType, string intentPayload)
    {
        // Each case returns the handler's task directly; e.g. ChangeMute reads the payload as
        // ChangeMuteWatchIntent, converts it into a ChangeMuteRequest and passes that to the mute
        // handler.
        switch (intentType)
        {
            case IntentType.ChangeProgram:
                var programIntent = DeserializeAndCheck<ChangeProgramWatchIntent>(intentPayload);
                return this.upToChangeProgramHandler.TryHandle(programIntent.ToChangeProgramRequest());
            case IntentType.ChangeVolume:
                var volumeIntent = DeserializeAndCheck<ChangeVolumeWatchIntent>(intentPayload);
                return this.upToChangeVolumeHandler.TryHandle(volumeIntent.ToChangeVolumeRequest());
            case IntentType.ChangeMute:
                var muteIntent = DeserializeAndCheck<ChangeMuteWatchIntent>(intentPayload);
                return this.upToMuteHandler.TryHandle(muteIntent.ToChangeMuteRequest());
            case IntentType.ChangeSoundBooster:
                var soundBoosterIntent = DeserializeAndCheck<ChangeSoundBoosterWatchIntent>(intentPayload);
                return this.upToChangeSoundBoosterHandler.TryHandle(soundBoosterIntent.ToChangeSoundBoosterRequest());
            // The payload is not read for this type, so its content does not matter.
            case IntentType.DisableRemoteMic:
                var disableRemoteMicIntent = new DisableRemoteMicRequest();
                return this.upToDisableRemoteMicHandler.TryHandle(disableRemoteMicIntent);
            case IntentType.RequestRefresh:
                var request = new RefreshWatchAppStateRequest();
                return this.upToRefreshWatchAppStateHandler.TryHandle(request);
            case IntentType.AddLog:
                var addLogIntent = DeserializeAndCheck<AddLogIntent>(intentPayload);
                return this.upToAddLogHandler.TryHandle(addLogIntent.ToAddLogRequest());
            // A number with no case here is logged and ignored without throwing.
            default:
                this.logger.Error("Parameter intentType with value: {intentType} is not supported.", intentType);
                return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Deserializes with fresh options and turns a null result into an ArgumentException, so
    /// callers never get null; DispatchIntent catches and logs that exception.
    /// </summary>
    private T DeserializeAndCheck<T>(string payload)
    {
        var deserializedIntent = this.jsonDeserializer.Deserialize<T>(payload, GetSerializerOptions());
        if (deserializedIntent == null)
        {
            throw new ArgumentException($"Couldn't parse to {typeof(T)}");
        }
        return deserializedIntent;
    }

    /// <summary>
    /// Builds new options on each call with WatchJsonDateConverter added, so every deserialization
    /// goes through that converter and nothing is shared between calls.
    /// </summary>
    private static System.Text.Json.JsonSerializerOptions GetSerializerOptions()
    {
        var serializerOptions = new System.Text.Json.JsonSerializerOptions();
        serializerOptions.Converters.Add(new WatchJsonDateConverter());

        return serializerOptions;
    }
}
