/*
 * Session built for the first counter in id order, which has no predecessor to measure wear or
 * charge time against.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public sealed record LoneSession(
    long SessionId,
    DateTimeOffset? SessionEnd,
    TimeSpan MaximumSessionEndReadTimeError) : SessionBase(
    SessionId: SessionId,
    MaximumSessionEndReadTimeError: MaximumSessionEndReadTimeError,
    SessionEnd: SessionEnd);
