/*
 * Creates ICreateBondCommandSerialExecutor instances; Create takes no arguments.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public interface ICreateBondCommandSerialExecutorFactory
	{
		ICreateBondCommandSerialExecutor Create();
	}
}
