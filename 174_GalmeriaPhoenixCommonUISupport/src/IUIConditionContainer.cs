/*
 * Provides two separate on-off pairs: Register with Unregister, and Enable with Disable.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IUIConditionContainer
{
    void Register();

    void Unregister();

    void Enable();

    void Disable();
}
