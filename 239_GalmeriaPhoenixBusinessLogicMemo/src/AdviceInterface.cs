/*
 * Declares the contracts for advice generation: configuration flags, a calculation evaluated
 * against resolved parameters, and a generator whose overloads give advice ids for a whole memory
 * session or a single program.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
	public interface IAdviceConfiguration
	{
		bool HasPersistentVc { get; set; }

		bool IsPersistentVcOn { get; set; }
	}

	public interface IAdviceCalculation
	{
		bool Evaluate(IAdviceParameterResolver adviceParameterResolver);

		string AdviceId { get; }
	}

	public interface IAdviceParameterResolver
	{
		string? GetParameter(string parameterName);

		string DecorateAdviceWithParameters(string adviceId);
	}

	internal interface IGenerateAdvices
	{
		IEnumerable<string> GetVolumeControlAdvices(MemorySession memorySession, IAdviceConfiguration adviceConfiguration);

		IEnumerable<string> GetVolumeControlAdvices(MemorySession memorySession, int programIndex, IAdviceConfiguration adviceConfiguration);

		IEnumerable<string> GetUsageLoggingAdvices(MemorySession memorySession);

		/// <summary>
		/// SummaryCalculation passes a ProgramNames key here, but passes an array position to the
		/// volume control overload.
		/// </summary>
		IEnumerable<string> GetUsageLoggingAdvices(MemorySession memorySession, int programIndex);
	}
}
