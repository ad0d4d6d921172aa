/*
 * Adds Link, which binds the configurator to a configurable of type T.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IViewModelConfigurator<T> : IViewModelConfigurator
{
    void Link(T configurable);
}
