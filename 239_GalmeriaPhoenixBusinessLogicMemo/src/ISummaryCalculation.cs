/*
 * Declares the summary contract that SummaryCalculation implements: one summary per program in a
 * memory session, plus one for the whole session.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
	/// <summary>
	/// Summary calculation interface
	/// </summary>
	public interface ISummaryCalculation
	{
		IEnumerable<Summary> CalculateProgramSummaries(MemorySession memorySession,
			IAdviceConfiguration adviceConfiguration);

		Summary CalculateFullSummary(MemorySession memorySession,
			IAdviceConfiguration adviceConfiguration);
	}
}
