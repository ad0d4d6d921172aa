using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

/// <summary>
/// Connection status that informs a connection of hearing instrument has been established,
/// but they cannot be communicated with yet.
/// </summary>
[Open]
public class ConnectedStatus : ConnectionStatus;
