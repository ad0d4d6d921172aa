/*
 * Contract for reading and changing whether keep-alive is switched on.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.KeepAlive;

public interface IKeepAliveManager
{
    bool Enabled { get; }

    void SetEnabled(bool enabled); 
}
