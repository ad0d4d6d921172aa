/*
 * Supplies the IConfigurationFacade to use for a given trimmer parameter.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
	internal interface IConfigurationFacadeFactory
	{
        IConfigurationFacade GetConfigurationFacade(TrimmerParameter trimmerParameter);
    }
}
