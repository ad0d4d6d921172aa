/*
 * Ordered commands seen as a whole list, as a first command wrapped in Alternative, and as the
 * remaining commands. AddCommandAtHead returns an IExecuteAction, so callers should use its
 * result.
 */
using System.Collections.Generic;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters
{
	public interface IExecuteAction
	{
		IExecuteAction AddCommandAtHead(BluetoothCommand command);

		IList<BluetoothCommand> Commands { get; }
		Alternative<BluetoothCommand> FirstCommand { get; }
		IEnumerable<BluetoothCommand> RemainingCommands { get; }
		bool IsEmpty { get; }
	}
}
