using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;

/// <summary>
/// One link in a chain of resolvers. A link either resolves a conflict itself or forwards it to
/// NextResolver.
/// </summary>
public interface ITrimmerConflictResolver
{
    void ResolveConflict(SessionData sessionData, Sideable<Trimmer[]> conflicts, StrictSide? resolutionSide);
    void ResolveConflict(SessionData sessionData, Sideable<MatrixTrimmer[]> conflicts, StrictSide? resolutionSide);
    /// <summary>
    /// Null at the end of the chain. Callers must check it before forwarding.
    /// </summary>
    ITrimmerConflictResolver NextResolver { get; }
}
