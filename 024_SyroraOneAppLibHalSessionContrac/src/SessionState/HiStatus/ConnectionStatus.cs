/*
 * Base type for per-instrument connection states, told apart by runtime type.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public abstract class ConnectionStatus;
