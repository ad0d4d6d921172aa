/*
 * Fixes the type arguments of each session step. With one argument, ISessionStep gives the step's
 * result; with two, it gives an input the step receives and its result. Input steps such as
 * IConnectToCloud, which takes a RemoteSessionId, go through the AddStep overload of
 * PipelineBuilder that takes a parameterProvider, and that input is read only when the step runs.
 * A Unit result only signals success, and every stop or clean step returns Unit, the shape AddStep
 * takes as a cleanup step.
 */
using System;
using System.Reactive;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ConnectionEvents;
using CCSResult = Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

// The steps of the remote session pipelines (RemoteAssistanceSessionManager), one contract per step.

internal interface IGetSessionId : ISessionStep<RemoteSessionId>;

/// <summary>
/// CCSResult is the alias for the networking contracts' CCS result types; this step yields the
/// retrieved remote assistance capability.
/// </summary>
internal interface IDownloadCcsCapability : ISessionStep<CCSResult.CapabilityRetrieved<RemoteAssistanceCapabilityDto>>;

internal interface IConnectToCloud : ISessionStep<RemoteSessionId, Unit>;

internal interface INegotiateVersion : ISessionStep<VersionNegotiated>;

internal interface IStartRemoteHal : ISessionStep<RemoteSessionId, Unit>;

internal interface IStopRemoteHal : ISessionStep<SessionMode, Unit>;

internal interface IOpenChannels : ISessionStep<RemoteSessionId, Unit>;

internal interface ICloseChannels : ISessionStep<Unit>;

internal interface IDisconnectFromCloud : ISessionStep<RemoteSessionId, Unit>;

internal interface IPcsDownloadStep : ISessionStep<bool>;

internal interface IInitializeVonage : ISessionStep<Unit>;

internal interface ICleanVonage : ISessionStep<Unit>;

internal interface IStartAudioFocusInterruption : ISessionStep<Unit>;

internal interface IStopAudioFocusInterruption : ISessionStep<Unit>;

internal interface IStartPreparingAudioSettingsForVonage : ISessionStep<Unit>;

internal interface IStopPreparingAudioSettingsForVonage : ISessionStep<Unit>;

internal interface IStartDetectingHiStatus : ISessionStep<Unit>;

internal interface INotifyUninterruptedProcessStarted : ISessionStep<Unit>;

internal interface INotifyUninterruptedProcessEnded : ISessionStep<Unit>;
