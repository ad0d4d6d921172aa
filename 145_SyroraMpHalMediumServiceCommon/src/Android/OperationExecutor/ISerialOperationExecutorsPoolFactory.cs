/*
 * Builds an ISerialOperationExecutorsPool from a provider of command response filters.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface ISerialOperationExecutorsPoolFactory
	{
		ISerialOperationExecutorsPool Create(ICommandResponseFiltersProvider commandResponseFiltersProvider);
	}
}
