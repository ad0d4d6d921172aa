/*
 * Defines a recovery contract: a caller starts recovery asynchronously and observes snapshots
 * holding a left and a right state, each one of None, InProgress, Success or Fail.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;

public sealed class GeneralRecoveryState
{
    public HiRecoveryState LeftHiRecoveryState { get; set; }
    public HiRecoveryState RightHiRecoveryState { get; set; }
    public GeneralRecoveryState()
    {
    }

    /// <summary>
    /// Copies both side states, which are enum values; a null source throws NullReferenceException.
    /// </summary>
    public GeneralRecoveryState(GeneralRecoveryState generalRecoveryState)
    {
        LeftHiRecoveryState = generalRecoveryState.LeftHiRecoveryState;
        RightHiRecoveryState = generalRecoveryState.RightHiRecoveryState;
    }
}

public enum HiRecoveryState
{
    None,
    InProgress,
    Success,
    Fail
}

public interface IFittingRecoveryManager
{
    Task StartFittingRecoveryAsync();
    IObservable<GeneralRecoveryState> FittingRecoveryStateObservable { get; }
}
