/*
 * Redeclares Configurator with a typed configurator. This hides the base property, so implementers
 * must supply both.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IViewModelConfigurable<T> : IViewModelConfigurable
{
    IViewModelConfigurator<T> Configurator { get; }
}
