/*
 * Response matching outcome. NoMatch is 0, so it is the default.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
	public enum ResponseProcessingStatus
	{
		NoMatch = 0,
		MatchedCommand = 1
	}
}
