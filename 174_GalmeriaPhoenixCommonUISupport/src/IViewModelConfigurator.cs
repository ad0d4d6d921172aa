/*
 * A single Configure call applies the configuration.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IViewModelConfigurator
{
    void Configure();
}
