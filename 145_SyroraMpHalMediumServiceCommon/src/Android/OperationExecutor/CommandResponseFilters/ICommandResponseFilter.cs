/*
 * Hook on the command pipeline. OnExecuteCommand can replace an outgoing IExecuteAction, and
 * OnResponse maps a response to an Alternative BluetoothCommand.
 */
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
	public interface ICommandResponseFilter
	{
		IExecuteAction OnExecuteCommand(IExecuteAction action);
		Alternative<BluetoothCommand> OnResponse(IBluetoothResponse response);
	}
}
