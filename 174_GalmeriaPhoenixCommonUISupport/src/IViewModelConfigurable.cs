/*
 * Exposes the configurator attached to this view model.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IViewModelConfigurable
{
    IViewModelConfigurator Configurator { get; }
}
