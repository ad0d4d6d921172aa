/*
 * Declares a constant operation name and a fixed operation Guid, shared read-only by callers.
 */
using System;

namespace Syrora.OneApp.Module.Contracts.HearingFitness;

public static class HearingFitnessLogpointsConstants
{ 
	public const           string OperationName  = "UX.HearingFitness";
	public static readonly Guid   OperationId    = new ("7dba9852-a0a1-4b6e-b3d7-2b233f4a2d29");
}
