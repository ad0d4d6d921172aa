using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings;

/// <summary>
/// Factory for IIncompatibleSettingsHandler
/// </summary>
public interface IIncompatibleSettingsHandlerFactory
{
    /// <summary>
    /// Prepares handler
    /// </summary>
    /// <param name="mode">given incompatibility</param>
    IIncompatibleSettingsHandler Create(Incompatibility mode);
}
