/*
 * Command execution outcome. WaitResponse is 0, so it is the default.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
	public enum ExecutionStatus
	{
		WaitResponse = 0,
		Completed = 1
	}
}
