/*
 * Shared base for the session types: id, optional end time, end read-time error bound.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

public abstract record SessionBase(long SessionId, DateTimeOffset? SessionEnd, TimeSpan MaximumSessionEndReadTimeError);
