/*
 * Declares a disposable observable of in-situ exam states, with the current state readable
 * directly and a reset after a visit.
 */
using System;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;

public interface IInSituExamStateTracker : IObservable<InSituExamState>, IDisposable
{
    void CleanAfterVisit();

    InSituExamState InSituState
    {
        get;
    }
}

// States
public enum InSituExamState
{
    Idle,
    PotentiallyInExam,
    InExam,
    Corrupted,
}
