/*
 * Session modes as records with no members, so two instances are equal exactly when they have the
 * same type.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

public abstract record SessionMode;

public sealed record IdleSessionMode : SessionMode;

public sealed record PairingSessionMode : SessionMode;

public sealed record InteractiveSessionMode : SessionMode;

public sealed record FittingRecoveryMode : SessionMode;

public sealed record TerminatedSessionMode : SessionMode;

public sealed record WfuSessionMode : SessionMode;
