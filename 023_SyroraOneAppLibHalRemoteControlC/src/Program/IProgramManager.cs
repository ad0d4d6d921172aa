/*
 * Exposes the active program and the program list, each as a stream and a snapshot, plus an async
 * setter that returns a bool.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

public interface IProgramManager
{
    IObservable<ActivePrograms> ProgramStream { get; }
    ActivePrograms CurrentProgram { get; }

    IObservable<IReadOnlyList<HearingAidProgram>> ProgramListStream { get; }
    IReadOnlyList<HearingAidProgram> CurrentProgramList { get; }

    Task<bool> SetProgramAsync(HearingAidProgram program);
}

public enum ProgramCategory
{
    General = 0,
    TelevisionStreamer = 1,
    GenericStreamer = 2,
    /// <summary>
    /// These values are numbered implicitly from 3 upward, so StreamingAndMic is 12, and inserting
    /// a value above any of them shifts their numbers.
    /// </summary>
    StreamingChangeOnly,
    ConnectClip,
    Flexible,
    Personal,
    PersonalizedHearing,
    Sound360,
    PersonalSoundProfile,
    NoStreaming,
    OnlyStreaming,
    StreamingAndMic
}

public enum ProgramPresence
{
    Left,
    Right,
    Both
}
