/*
 * Brings a program's gain map within legal limits and derives the local volume-control minimum and
 * maximum from the resulting gain. Both legalize methods first ask the gain legalizer for limits.
 * They then pass those limits and an all-ones soft-gain matrix back to it to replace the Map
 * register, timing each call with a performance sensor. The volume-control path works either on
 * the current trimmer's registers or per side for programs 1 to 4. Both routes end in
 * ChangeVolumeControlLimits, which writes the two local limit registers through the limit
 * calculator.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	using System;
	using System.Linq;
	using Syrora.MpConfig;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.Legalizer;
	using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
	using Galmeria.Phoenix.Composition;

	[Export(typeof(FeedbackGainLegalizer), IsSingleton = true)]
	internal class FeedbackGainLegalizer : MatrixTrimmerTransformationBase, ILoggable
	{
		/// <summary>
		/// Shared label for every performance sensor here, with the step name as the second label.
		/// </summary>
		private const string FeedbackGainLegalizerSensorName = "FeedbackGainLegalizer";

		private readonly IGainLegalizer              gainLegalizer;
		/// <summary>
		/// Computes the local minimum and maximum written in ChangeVolumeControlLimits.
		/// </summary>
		private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public FeedbackGainLegalizer(IQueryVariabilityModel fvmModel, IGainLegalizer gainLegalizer, IVolumeControlLimitCalculator volumeControlLimitCalculator, [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null, [Instance(IsOptional = true)] ILogging<FeedbackGainLegalizer> logging = null)
			: base(fvmModel, legalizer)
		{
			this.gainLegalizer    = gainLegalizer;
			this.volumeControlLimitCalculator = volumeControlLimitCalculator;
			this.Logging = logging;
		}

		/// <summary>
		/// Legalizes the whole gain map against fresh limits, then always recomputes local
		/// volume-control limits; it always returns true, changed or not. With
		/// limitGainByPreviousGainState the legalized gain is also kept at or below the gain the map
		/// held before, so the gain can only go down.
		/// </summary>
		public bool LegalizeGainAndVolumeControl(TrimmerTransformationArguments arguments, bool useFeedbackLimitAsMaxLimit = true, bool limitGainByPreviousGainState = false)
		{
			var mapProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
			// The snapshot is taken before legalization so the optional clamp compares against the
			// pre-change gain, not the legalized one.
			var previousGain = mapProdReg.Value.Copy();
			
			LegalizerGainLimits gainLimits;
			// The soft gain has the map's shape, rows by the first row's length, filled with 1.0;
			// an empty map throws at First.
			var softGain = DoubleMatrixExtensions.Create(mapProdReg.Value.Length, mapProdReg.Value.First().Length, 1.0);

			var limitArduments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, useFeedbackLimitAsMaxLimit);

			using (var limitSensor = this.Log().CreatePerformanceSensor(FeedbackGainLegalizerSensorName, "CreateGainLimits"))
			{
				gainLimits = this.gainLegalizer.GetGainLimits(limitArduments);
			}

			var legalizationArgruments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits, softGain);

			using (var legalizeSensor = this.Log().CreatePerformanceSensor(FeedbackGainLegalizerSensorName, "LegalizeGain"))
			{
				mapProdReg.Value = this.gainLegalizer.GetLegalizedGain(legalizationArgruments);
			}

			if (limitGainByPreviousGainState)
			{
				// Clamps element by element with the same row and column indices. Example:
				// legalized 12 against a previous 10 keeps 10, while legalized 8 against 10 keeps
				// 8.
				mapProdReg.Value = mapProdReg.Value.Select((row, i) => row.Select((gain, j) => Math.Min(gain, previousGain[i][j])).ToArray()).ToArray();
			}

			// Volume-control limits are derived from the map, so they must be recomputed after the
			// map has been legalized and clamped.
			this.LegalizeVolumeControl(arguments);

			return true;
		}

		public bool LegalizeGain(TrimmerTransformationArguments arguments)
		{
			var mapProdReg	= arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
			// The whole register is copied so the comparison below sees the value from before
			// legalization.
			var oldMapProdReg = mapProdReg.Copy();

			LegalizerGainLimits gainLimits;
			var softGain = DoubleMatrixExtensions.Create(mapProdReg.Value.Length, mapProdReg.Value.First().Length, 1.0);

			// Unlike LegalizeGainAndVolumeControl, the feedback limit is always used as the
			// maximum here, there is no clamp to previous gain, and volume control is left
			// untouched.
			var limitArduments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);

			using (var limitSensor = this.Log().CreatePerformanceSensor(FeedbackGainLegalizerSensorName, "CreateGainLimits"))
			{
				gainLimits = this.gainLegalizer.GetGainLimits(limitArduments);
			}

			var legalizationArgruments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits, softGain);

			using (var legalizeSensor = this.Log().CreatePerformanceSensor(FeedbackGainLegalizerSensorName, "LegalizeGain"))
			{
				mapProdReg.Value = this.gainLegalizer.GetLegalizedGain(legalizationArgruments);
			}

			// Returns true only when legalization altered the map, so callers can tell a no-op
			// run.
			return AreEqual(oldMapProdReg.Value, mapProdReg.Value) == false;
		}

		public void LegalizeVolumeControl(TrimmerTransformationArguments arguments, StrictSide side)
		{
			// The instrument key, vent-compensation and reserve-gain registers are read once for
			// the side and shared by every program in the loop.
			var hiKey = arguments.TrimmerDefinition.InstrumentSelectionData.Value(side).InstrumentKey;
			var linearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear", side: side);
			var nonLinearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear", side: side);
			var reserveGainProdRegs = arguments.GetProdReg<StringProdRegs>("ReserveGain", side: side);
			var reserveGainTypeProdRegs = arguments.GetProdReg<StringProdRegs>("Type", side: side);
			var programSetups = arguments.InstrumentSelectionData.Value(side).Programs.ProgramSetups;
			// Only these four programs get volume-control limits; other program setups on the side
			// are skipped.
			var programIdArray = new[] { ProgramId.Program1, ProgramId.Program2, ProgramId.Program3, ProgramId.Program4 };

			foreach (var ps in programSetups)
			{
				var programId = ps.ProgramId;
				if (programIdArray.Contains(programId))
				{
					// Limits and the gain map are fetched separately for each program, and without
					// performance sensors.
					var limitArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, side, programId, true);
					var gainLimits = this.gainLegalizer.GetGainLimits(limitArguments);
					var gainProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map", side: side, program: ps.ProgramId);

					var localMaxVolumeControlProdReg = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal", side: side, program: ps.ProgramId);
					var localMinVolumeControlProdReg = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitLocal", side: side, program: ps.ProgramId);

					// Index 1 is passed as the HCP maximum and index 0 as the minimum.
					var hcpLimits = VolumeControlLimitHelper.GetHCPLimits(arguments, side);

					ChangeVolumeControlLimits(hiKey, gainProdReg, linearVentCompensationProdReg, nonLinearVentCompensationProdReg, reserveGainProdRegs, reserveGainTypeProdRegs, localMaxVolumeControlProdReg, localMinVolumeControlProdReg, hcpLimits[1], hcpLimits[0], gainLimits);
				}
			}
		}

		public void LegalizeVolumeControl(TrimmerTransformationArguments arguments)
		{
			// Uses the registers of the trimmer's own program and side, with no side or program
			// selector.
			var mapProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("Map");
			var linearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear");
			var nonLinearVentCompensationProdReg = arguments.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear");

			var limitArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
			LegalizerGainLimits gainLimits;
			using (var limitSensor = this.Log().CreatePerformanceSensor(FeedbackGainLegalizerSensorName, "CreateGainLimits"))
			{
				gainLimits = this.gainLegalizer.GetGainLimits(limitArguments);
			}

			var reserveGainProdRegs = arguments.GetProdReg<StringProdRegs>("ReserveGain");
			var reserveGainTypeProdRegs = arguments.GetProdReg<StringProdRegs>("Type");

			var localMaxVolumeControlProdReg = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal");
			var localMinVolumeControlProdReg = arguments.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitLocal");

			// Called with a null side, unlike the per-side overload, which passes its side.
			var hcpLimits = VolumeControlLimitHelper.GetHCPLimits(arguments, null);

			ChangeVolumeControlLimits(arguments.TrimmerDefinition.HiKey, mapProdReg, linearVentCompensationProdReg, nonLinearVentCompensationProdReg, reserveGainProdRegs, reserveGainTypeProdRegs, localMaxVolumeControlProdReg, localMinVolumeControlProdReg, hcpLimits[1], hcpLimits[0], gainLimits);
		}

		private void ChangeVolumeControlLimits(HipcConfiguration hiKey, MatrixDoubleProdRegs gainProdReg, MatrixDoubleProdRegs linearVentCompensation, MatrixDoubleProdRegs nonLinearVentCompensation, StringProdRegs reserveGainProdRegs, StringProdRegs reserveGainTypeProdRegs, DoubleProdRegs maxLocalLimit, DoubleProdRegs minLocalLimit, double maxLimitHCP, double minLimitHCP, LegalizerGainLimits gainLimits)
		{
			// Without gain limits, both local limit registers keep their previous values.
			if (gainLimits != null)
			{
				var reserveGainArgs = new VolumeControlLimitReserveGainArguments()
				{
					ReserveGainType = reserveGainTypeProdRegs.Value,
					ReserveGain = reserveGainProdRegs.Value,
				};

				// Only the first row of the gain map and of both vent-compensation matrices feeds
				// the calculation.
				var arguments = new VolumeControlLimitsArguments()
				{
					HiKey = hiKey,
					SoftGain = gainProdReg.Value[0],
					MaxGainLimit = gainLimits.MaximumGain,
					LinearVentCompensation = linearVentCompensation.Value[0],
					NonLinearVentCompensation = nonLinearVentCompensation.Value[0],
				};

				// The minimum depends only on reserve gain, the instrument and the HCP minimum.
				// The maximum also uses the gain, the legalizer's maximum gain and vent
				// compensation.
				minLocalLimit.Value = this.volumeControlLimitCalculator.GetVolumeControlMinLimitLocal(reserveGainArgs, hiKey, minLimitHCP);

				maxLocalLimit.Value = this.volumeControlLimitCalculator.GetVolumeControlMaxLimitLocal(arguments, reserveGainArgs, hiKey, maxLimitHCP);
			}
		}
	}
}
