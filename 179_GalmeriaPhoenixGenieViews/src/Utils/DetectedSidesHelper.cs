/*
 * Turns detection data into side-assignment info and tolerates null input.
 */
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.Utils
{
	internal static class DetectedSidesHelper
    {
        public static InstrumentSideAssignmentInfo GetInstrumentSideAssignmentInfo(this DetectInformation detectInformation)
        {
			// A missing proposed side falls back to the fitted one: ProposedSide null and
			// FittedSide Right give Right in both fields and weight 2, while null input gives
			// nulls and weight 0.
			var proposedSide = detectInformation?.ProposedSide ?? detectInformation?.FittedSide;
			var fittedSide = detectInformation?.FittedSide;

			int sideWeight = 0;
			if (proposedSide != null)
				sideWeight = 2;
			else if (fittedSide != null)
				sideWeight = 1;

			return new InstrumentSideAssignmentInfo()
			{
				ProposedSide = proposedSide,
				FittedSide = fittedSide,
				SideWeight = sideWeight
			};
		}
	}
}
