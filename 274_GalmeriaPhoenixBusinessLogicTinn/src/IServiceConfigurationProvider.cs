/*
 * Declares a single lookup that returns a string value for a string key.
 */
namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

public interface IServiceConfigurationProvider
{
    string LookupValue(string key);
}
