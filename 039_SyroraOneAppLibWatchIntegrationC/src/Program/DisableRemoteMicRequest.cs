/*
 * Request data with no fields; its type alone identifies the request.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public sealed record DisableRemoteMicRequest : RequestData;
