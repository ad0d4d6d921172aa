// using Galmeria.Phoenix.BusinessLogic.Logging;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Returns the programming mediums available, given an upgrade-check flag and a medium session id.
/// </summary>
internal interface IQuickScan
{
    ProgrammingMediumDevice[] GetAvailableMediums(bool checkUpgrade, string mediumSessionId);
}
