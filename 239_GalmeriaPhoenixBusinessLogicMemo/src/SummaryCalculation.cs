/*
 * Builds usage and volume control summaries from a logged memory session.
 * CalculateProgramSummaries validates the session, then yields one Summary for each program in
 * slot P1 to P4. Each summary scales the session's daily times by that program's usage share and
 * averages its volume control settings. CalculateFullSummary averages the per-program volume
 * control figures. Advice ids come from the injected IGenerateAdvices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Assist;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
	/// <summary>
	/// Summary calculation
	/// </summary>
	[Export(typeof(ISummaryCalculation), IsSingleton = true), PublicAPI]
	internal class SummaryCalculation : ISummaryCalculation, ILoggable
	{
		/// <summary>
		/// Decimal places used for every rounded figure in a summary.
		/// </summary>
		private const int DoubleNumberPrecision = 4;
		private readonly IGenerateAdvices generateAdvices;

		[ImportingConstructor]
		public SummaryCalculation(IGenerateAdvices generateAdvices, ILogging<SummaryCalculation>? logging = null)
		{
			Logging = logging;
			this.generateAdvices = generateAdvices;
		}

		public ILogging? Logging { get; }

		public Summary CalculateFullSummary(MemorySession memorySession, IAdviceConfiguration adviceConfiguration)
		{
			// ToArray runs the iterator, so its validation exceptions surface here; if every
			// program is skipped, s is empty and Average throws InvalidOperationException.
			var s = CalculateProgramSummaries(memorySession, adviceConfiguration).ToArray();
			return new Summary
			{
				AverageProgramUsageTime = memorySession.Usage.AverageProgramUsageTime.Round(DoubleNumberPrecision),
				AverageWearingTime = memorySession.Usage.AverageWearTime.Round(DoubleNumberPrecision),
				AverageVolumeControlUsage = s.Average(ss => ss.AverageVolumeControlUsage).Round(DoubleNumberPrecision),

				ProgramUsageAdviceIds = this.generateAdvices.GetUsageLoggingAdvices(memorySession).ToArray(),
				VolumeControlUsageAdviceIds = this.generateAdvices.GetVolumeControlAdvices(memorySession, adviceConfiguration).ToArray(),
			};
		}

		/// <summary>
		/// This is an iterator, so the checks below run only when the result is first enumerated,
		/// not when the method is called.
		/// </summary>
		public IEnumerable<Summary> CalculateProgramSummaries(MemorySession memorySession, IAdviceConfiguration adviceConfiguration)
		{
			if(memorySession.Programs.Length == 0)
			{
				throw new ArgumentOutOfRangeException(nameof(memorySession.Programs), "No programs available in logging session");
			}

			// Programs and VolumeControl are read by the same index, so their lengths must match.
			if(memorySession.VolumeControl.Length != memorySession.Programs.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(memorySession.VolumeControl), "No Volume Control Logging for every available program");
			}

			for(var programIndex = 0; programIndex < memorySession.Programs.Length; programIndex++)
			{
				var programSlotId = ProgramSlotToId(memorySession.Programs[programIndex].ProgramSlot);
				// Slots other than P1 to P4 map to an empty id and produce no summary.
				if(string.IsNullOrEmpty(programSlotId))
				{
					continue;
				}

				// Reverse lookup of the ProgramNames key for the slot id; for example, P2 maps to
				// ProgramNames[1], so this yields key 1.
				var programSlotIndex = DataLoggingConstants.ProgramNames.First(pn => pn.Value == programSlotId).Key;
				// This is the program's share of usage, used as a percentage below; First throws
				// if the distribution has no entry with this name.
				var programAdvices = memorySession.Usage.ProgramUseDistribution
					.First(p => p.Id == DataLoggingConstants.ProgramNames[programSlotIndex]).Value;
				// Takes the mean of all volume control setting values logged for this program and
				// rounds it.
				var volumeControlAdvices = memorySession.VolumeControl[programIndex].AverageVolumeControlSetting.Average(avc => avc.Value)
					.Round(DoubleNumberPrecision);
				var summaryBuilder = new Summary
				{
					AverageProgramUsageTime = CalculateAverageProgramUsageTime(
						memorySession.Usage.AverageProgramUsageTime, programAdvices),
					AverageWearingTime = CalculateAverageProgramUsageTime(
						memorySession.Usage.AverageWearTime, programAdvices),
					AverageVolumeControlUsage = volumeControlAdvices,
					ProgramUsageAdviceIds =
						this.generateAdvices.GetUsageLoggingAdvices(memorySession, programSlotIndex).ToArray(),
					VolumeControlUsageAdviceIds = this.generateAdvices.GetVolumeControlAdvices(memorySession, programIndex, adviceConfiguration).ToArray()
				};
				yield return summaryBuilder;
			}
		}

		/// <summary>
		/// Maps P1 to P4 onto ProgramNames keys 0 to 3; any other slot gives an empty string.
		/// </summary>
		private static string ProgramSlotToId(ProgramSlot programSlot)
		{
			switch(programSlot)
			{
				case ProgramSlot.P1:
					return DataLoggingConstants.ProgramNames[0];
				case ProgramSlot.P2:
					return DataLoggingConstants.ProgramNames[1];
				case ProgramSlot.P3:
					return DataLoggingConstants.ProgramNames[2];
				case ProgramSlot.P4:
					return DataLoggingConstants.ProgramNames[3];
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Scales a daily total by a percentage share; for example, 10 h at 25 % gives 2.5 h.
		/// </summary>
		internal double CalculateAverageProgramUsageTime(double usageTimeTotal, double programUsage)
		{
			// Out-of-range inputs are only logged, and the calculation still proceeds with them
			// unchanged.
			if(usageTimeTotal > 24 || usageTimeTotal < 0)
			{
				this.Log().Error($"*DATALOGGING* Usage time in hrs pr. day is out of range {usageTimeTotal}");
			}

			if(programUsage > 100 || programUsage < 0)
			{
				this.Log().Error($"*DATALOGGING* Program usage is out of range {programUsage}");
			}

			return Math.Round(usageTimeTotal * (programUsage / 100), DoubleNumberPrecision, MidpointRounding.AwayFromZero);
		}
	}
}
