/*
 * Carries an optional program id together with the source that made the request.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Program;

public sealed record ChangeProgramRequest(int? ProgramId, RequestSource RequestSource) : RequestData;
