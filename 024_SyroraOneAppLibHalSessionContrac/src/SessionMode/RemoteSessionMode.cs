/*
 * A record carrying a connection string as its session mode.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;

public sealed record RemoteSessionMode(string ConnectionString) : SessionMode;
