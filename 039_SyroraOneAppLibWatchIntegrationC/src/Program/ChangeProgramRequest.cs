/*
 * Immutable request data asking for a program change, carrying an optional program id and its
 * source.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public sealed record ChangeProgramRequest(int? ProgramId, RequestSource RequestSource) : RequestData;
