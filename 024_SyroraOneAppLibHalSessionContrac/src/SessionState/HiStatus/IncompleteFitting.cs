/*
 * Connected status with no data, known only by its type.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

public sealed class IncompleteFitting : ConnectedStatus;
