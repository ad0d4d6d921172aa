using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings;

/// <summary>
/// Handler for problem with incompatible settings.
/// One handler is for one concrete incompatibility.
/// </summary>
public interface IIncompatibleSettingsHandler
{
    /// <summary>
    /// Gets mode of incompatibility for which the handler was instantiated
    /// </summary>
    Incompatibility Mode { get; }

    /// <summary>
    /// Gets text describing incompatible settings on both sides.
    /// Method focuses on one restriction only, which the other restriction not. 
    /// </summary>
    /// <param name="sessionId">session id</param>
    /// <returns>descriptions for both sides</returns>
    Sideable<UIDataItem[]> IncompatibleSettings(string sessionId);

    /// <summary>
    /// Resolves conflict based on chosen side.
    /// </summary>
    /// <param name="sessionId">fitting session id</param>
    /// <param name="chosenSide">the chosen side</param>
    /// <returns>Result decisions for both sides</returns>
    DetectConnectManager.BinauralConflictDecision[] ResolveConflict(string sessionId, StrictSide chosenSide);
}
