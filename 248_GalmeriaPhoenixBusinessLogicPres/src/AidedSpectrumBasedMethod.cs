/*
 * Prescribes frequency-lowering settings from a preprocessed spectrum, and is exported as a single
 * shared frequency-lowering prescription method. To build an aided speech spectrum, it adds vent
 * compensation to a gain map and subtracts corrected RECD values. It then reads the gain at a
 * normal-speech level raised by 14 dB and passes the result through the acoustical transformation
 * service to get an in-situ output. Two static routines find an edge frequency, from where the
 * preprocessed spectrum overtakes the aided spectrum or from a steep octave rise, and
 * GetConfiguration maps an edge frequency to a control setting. Kneepoint levels, constants and
 * transformations come from injected services kept in read-only fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using InterpolationMethod = Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod;
using ExtrapolationMethod = Galmeria.Phoenix.SpectrumExtensions.ExtrapolationMethod;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
	[Export(typeof(IFrequencyLoweringPrescriptionMethod), IsSingleton = true)]
	internal partial class AidedSpectrumBasedMethod : IFrequencyLoweringPrescriptionMethod, ILoggable
	{
		public string FrequencyLoweringPrescription => "FSVM.FrequencyLoweringPrescription.AidedSpectrumBased";

		/// <summary>
		/// Holds the optional injected logger, so it is null when none is supplied.
		/// </summary>
		public ILogging Logging { get; }

		private readonly IKneepointLevelsProvider kneepointLevelsProvider;
		private readonly IAudiogramProcessingEngineService audiogramProcessing;
		private readonly IRealEarEngine realEarEngine;
		/// <summary>
		/// Holds one calculation per hearing device type; InitializeVentCompensation picks among
		/// them by that type.
		/// </summary>
		private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;
		private readonly IQueryConstantsModel constantsModel;
		private readonly IAcousticalTransformation acousticalTransformation;

		[ImportingConstructor]
		public AidedSpectrumBasedMethod(IAudiogramProcessingEngineService audiogramProcessing, IRealEarEngine realEarEngine, IKneepointLevelsProvider kneepointLevelsProvider, IEnumerable<IVentCompensationCalculation> ventCompensations, IQueryConstantsModel constantsModel, IAcousticalTransformation acousticalTransformation, [Instance(IsOptional = true)] ILogging<AidedSpectrumBasedMethod> logging = null)
		{
			Logging = logging;
			this.kneepointLevelsProvider = kneepointLevelsProvider;
			this.audiogramProcessing = audiogramProcessing;
			this.realEarEngine = realEarEngine;
			this.ventCompensations = ventCompensations;
			this.constantsModel = constantsModel;
			this.acousticalTransformation = acousticalTransformation;
		}

		private void InitializeVentCompensation(IPrescribeContext prescribeContext, ProdRegsUnit gainUnit)
		{
			var instrumentKey = prescribeContext.SideInstrument().InstrumentKey;
			var kp = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);

			// Single throws unless exactly one calculation matches the device type. An instrument
			// with no device type is treated as the HI type.
			ventCompensations.Single(cal => cal.HearingDeviceType == (instrumentKey.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI")).Calculate(prescribeContext, kp, prescribeContext.ClinicalPatient, prescribeContext.InstrumentSelectionData, prescribeContext.Side);
		}

		internal static double CalculateAudibilityEdgeFrequency(Spectrum preprocessedSpectrum, Spectrum aidedSpeechSpectrum)
		{
			if (preprocessedSpectrum == null) throw new PrescriptionException("Preprocessed spectrum has not been initialized when prescribing frequency lowering.");
			if (aidedSpeechSpectrum == null) throw new PrescriptionException("Aided speech spectrum has not been initialized when prescribing frequency lowering.");

			// The first test widens audibility by 5 dB, so a frequency is helpful when the
			// preprocessed value is above aided minus 5. With a 0 dB margin, the second test needs
			// preprocessed strictly above aided.
			const double marginOfError = 5;
			const double hissAudibilityMargin = 0;

			var comparer = new DoubleComparer(3);

			// Check if the hearing loss is greater than hiss-temp reorganised speech spectrum - 5dB (Assumed to be helpful aided bandwidth for calculating aided spectrum bandwidth)
			var helpfulAudibilityBandwidth = aidedSpeechSpectrum.Frequencies.Where(frequency => preprocessedSpectrum.GetValue(frequency) > aidedSpeechSpectrum.GetValue(frequency) - marginOfError);
			var aidedSpeechSpectrumFrequencies = helpfulAudibilityBandwidth.ToArray();
			// If no frequency is helpful, or every frequency is, there is no edge inside the
			// spectrum and the full 8000 Hz bandwidth is returned.
			if (aidedSpeechSpectrumFrequencies.Length == 0 || aidedSpeechSpectrumFrequencies.Length == aidedSpeechSpectrum.Frequencies.Length)
				return 8000;
			// Check if the hearing loss is inaudible in a particular frequency
			var inAudibleBandwidth = aidedSpeechSpectrum.Frequencies.Where(frequency => preprocessedSpectrum.GetValue(frequency) > aidedSpeechSpectrum.GetValue(frequency) - hissAudibilityMargin);
			var inAudibleFrequencies = inAudibleBandwidth.ToArray();
			// search for the most helpful bandwidth
			var marginLimitFrequency = aidedSpeechSpectrum.Frequencies.Last();

			// Offset lines up the end of the helpful array with the end of the full frequency
			// array. The loop walks downward while the helpful frequencies form an unbroken top
			// band. For frequencies 1000, 2000, 4000, 8000 with helpful {4000, 8000}, both match
			// and the limit becomes 2000. With helpful {2000, 8000}, index 2 holds 4000 in the
			// full array but 2000 in the helpful one, so the limit becomes 4000.
			int offset = aidedSpeechSpectrum.Frequencies.Length - aidedSpeechSpectrumFrequencies.Length;
			for (int i = aidedSpeechSpectrumFrequencies.Length - 1; i >= 0; i--)
			{
				if (comparer.Equals(aidedSpeechSpectrum.Frequencies[offset + i], aidedSpeechSpectrumFrequencies[i]))
				{
					// Make sure we check lower bandwidth too, if it is the lowest value in the array
					if (i == 0)
					{
						// At this point offset is at least 1, because the case where every
						// frequency is helpful already returned.
						marginLimitFrequency = aidedSpeechSpectrum.Frequencies[offset - 1];
					}
				}
				else
				{
					marginLimitFrequency = aidedSpeechSpectrum.Frequencies[offset + i];
					break;
				}
			}

			// Locate the inaudibility limit frequency, after margin of error bandwidths
			var inAudibleFrequency = inAudibleFrequencies.FirstOrDefault(freq => freq > marginLimitFrequency);
			// If no inAudible frequency is found within vector, then return whole spectrum(8000).
			if (comparer.Equals(inAudibleFrequency, 0))
				return 8000;
			// Get index, from aided speech spectrum
			var unaidableFrequency = Array.FindIndex(aidedSpeechSpectrum.Frequencies, f => comparer.Equals(f, inAudibleFrequency));
			// If no inaudible frequency lies above the limit, FirstOrDefault yields 0, which was
			// turned into 8000 above. Otherwise this index and the one below it bracket the point
			// where preprocessed minus aided changes sign.
			var unaidableFrequencyUnder = unaidableFrequency - 1;

			// Gives the difference preprocessed minus aided at the upper bracket, and at the lower
			// bracket on the next line.
			var preprocessedThreshold = preprocessedSpectrum.Values[unaidableFrequency] - (aidedSpeechSpectrum.Values[unaidableFrequency] - hissAudibilityMargin);
			var preprocessedThresholdLower = preprocessedSpectrum.Values[unaidableFrequencyUnder] - (aidedSpeechSpectrum.Values[unaidableFrequencyUnder] - hissAudibilityMargin);

			// Interpolate the frequency where the difference between hearing loss and aided speech spectrum crosses zero.
			var audibleLimitFrequency = new Spectrum
			{
				Frequencies = new[] { preprocessedThresholdLower, preprocessedThreshold },
				Values = new[] { aidedSpeechSpectrum.Frequencies[unaidableFrequencyUnder], inAudibleFrequency }
			}.GetValue(0, InterpolationMethod.Linear);

			// The two-point spectrum swaps its axes, with the differences as frequencies and the
			// frequencies as values, so reading it at 0 with linear interpolation gives the
			// zero-crossing frequency. For example, differences of -2 at 3000 and +4 at 4000 give
			// 3000 + 2/6 × 1000 ≈ 3333 Hz.
			return audibleLimitFrequency;
		}

		internal static double CalculateDeadRegionEdgeFrequency(Spectrum preprocessedSpectrum)
		{
			if (preprocessedSpectrum == null) throw new PrescriptionException("Preprocessed spectrum has not been initialized when prescribing frequency lowering.");

			var comparer = new DoubleComparer(3);

			// Highest frequency where the preprocessed spectrum is below 70 dB.
			var hFreq = preprocessedSpectrum.Frequencies.Reverse().FirstOrDefault(frequency => comparer.Compare(preprocessedSpectrum.GetValue(frequency), 70) < 0);
			// FirstOrDefault yields 0 when no value is below 70 dB, and that case is treated as
			// 8000.
			if (comparer.Equals(hFreq, 0))
				hFreq = 8000;

			// A steep rise counts only when its upper cutoff is above both this highest sub-70 dB
			// frequency and 2429 Hz.
			var oneThirdLimit = Math.Max(hFreq, 2429);
			foreach (double frequency in ArrayExtensions.LogSpaceByOctaveStep(125, 8000, 0.5))
			{
				var upperCutoff = frequency * 2.0;
				// Returns the first octave, taken from the low end in half-octave steps, that
				// rises more than 30 dB and ends above the limit. For example, 40 dB at 2000 and
				// 75 dB at 4000, with a limit of 3000, returns 4000.
				if (preprocessedSpectrum.GetValue(upperCutoff) - preprocessedSpectrum.GetValue(frequency) > 30 && upperCutoff > oneThirdLimit)
					return upperCutoff;
			}

			// When no steep rise qualifies, the full 8000 Hz bandwidth is returned.
			return 8000;
		}

		private Spectrum CalculateAidedSpeechSpectrum(IPrescribeContext prescribeContext, Spectrum preprocessedSpectrum, double[][] gainMap, ProdRegsUnit gainUnit, double[][] linearVentCompensation, double[][] nonLinearVentCompensation, double[] recddCorrected)
		{
			if (preprocessedSpectrum == null) throw new PrescriptionException("Preprocessed spectrum has not been initialized when prescribing frequency lowering.");

			const double sTIOtempReorganisationMargin = 14;
			// Normal-speech levels come from a constant keyed by the device configuration. Each
			// one is raised by the 14 dB margin above.
			var stIG50 = constantsModel.GetConstant<double[][]>("ASTHI.K_Speech_Normal", prescribeContext.SideInstrument().InstrumentKey.ToHearingDeviceConfiguration()).ToSpectrum();

			// Combines the gain map, the linear and nonlinear vent compensation and the corrected
			// RECD into one gain map, indexed as the kneepoint levels are.
			var stIGSpectrumValuesAtOverallSpeechLevel = (((gainMap.Add(linearVentCompensation)).Add(nonLinearVentCompensation)).Subtract(recddCorrected));
			var stIG50Spectrum = new Spectrum { Frequencies = stIG50.Frequencies, Values = (stIG50.Values.Add((Enumerable.Repeat(sTIOtempReorganisationMargin, stIG50.Values.Length)).ToArray())) };

			// The gain at the raised speech level is converted to in-situ output and then into the
			// unit ConvertHearingLoss yields.
			var stIG = CalculateStIGAtOverallSpeechLevel(prescribeContext.InstrumentSelectionData, prescribeContext.Side, stIGSpectrumValuesAtOverallSpeechLevel, gainUnit, stIG50Spectrum, prescribeContext);
			var aidedInsitu = StIG2InsituOut(prescribeContext, stIG, stIG50Spectrum);
			var aidedInsitu2 = ConvertInsituDBUnit(prescribeContext, aidedInsitu);

			// Resamples the result onto the preprocessed spectrum's frequencies, using the nearest
			// value and holding the end values beyond the range.
			return new Spectrum { Frequencies = preprocessedSpectrum.Frequencies, Values = ((Spectrum)aidedInsitu2.Values).GetValues(InterpolationMethod.Nearest, ExtrapolationMethod.Constant, preprocessedSpectrum.Frequencies).ToArray() };
		}

		internal static FrequencyLoweringControl GetConfiguration(double edgeFrequency)
		{
			var map = new
			{
				Values = new[] { 0, 10, 9, 8, 7, 6, 5, 4, 3, 2 },
				Frequencies = new double[] { 6000, 5078, 4609, 4141, 3984, 3516, 3203, 3047, 2734, 2422 }
			};

			var comparer = new DoubleComparer(3);
			// Thresholds run from high to low, so the first one the edge exceeds, with a tolerance
			// of 3 decimal places, picks the flag. An edge of 4000 first exceeds 3984 and gets 7.
			// An edge of 7000 gets 0. An edge at or below 2422 matches nothing and gets 1.
			var idx = Array.FindIndex(map.Frequencies, 0, f => comparer.Compare(edgeFrequency, f) > 0);
			var edgeFrequencyFlag = idx == -1 ? 1 : map.Values[idx];

			// A flag of 0 is paired with 10 in the second argument. Any other flag is passed
			// twice.
			return new FrequencyLoweringControl(edgeFrequencyFlag, edgeFrequencyFlag == 0 ? 10 : edgeFrequencyFlag);
		}

		private Spectrum CalculateStIGAtOverallSpeechLevel(Sideable<InstrumentSelectionData> InstrumentSelectionData, StrictSide side, double[][] stIGMap, ProdRegsUnit gainUnit, Spectrum overallSpeechLevelSpectrum, IPrescribeContext prescribeContext)
		{
			var fittingCenterFrequencies =
				(HipcConfiguration)InstrumentSelectionData.Value(side).InstrumentKey;

			var frequencies = prescribeContext.FittingCenterFrequencies(constantsModel, fittingCenterFrequencies);

			var kp = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);

			// Moves both the gain map and the kneepoint map from the fitting center frequencies
			// onto the speech spectrum's frequencies.
			var s = stIGMap.InterpolateMap(frequencies, overallSpeechLevelSpectrum.Frequencies);
			var k = kp.InterpolateMap(frequencies, overallSpeechLevelSpectrum.Frequencies);

			var interpolatedValues = new double[overallSpeechLevelSpectrum.Frequencies.Length];

			foreach (var i in Enumerable.Range(0, overallSpeechLevelSpectrum.Frequencies.Length))
			{
				// For each frequency column, the kneepoint levels act as the input axis and the
				// gains as the values. Reading that spectrum at the speech level there gives the
				// gain at that level by linear interpolation.
				var kpSpectrum = new Spectrum { Frequencies = k.GetColumn(i), Values = s.GetColumn(i) };
				interpolatedValues[i] = kpSpectrum.GetValue(overallSpeechLevelSpectrum.Values[i], InterpolationMethod.Linear);
			}

			return new Spectrum { Frequencies = overallSpeechLevelSpectrum.Frequencies, Values = interpolatedValues };
		}

		private Spectrum GetCorrectedRECDD(IPrescribeContext prescribeContext)
		{
			// Corrects the RECD using this instrument, the patient's real-ear data for the side,
			// their age in months and gender, and the rationale name.
			return realEarEngine.GetCorrectedRECDD(prescribeContext.SideInstrument().InstrumentKey, prescribeContext.ClinicalPatient.GetRealEarData(prescribeContext.Side), prescribeContext.ClinicalPatient.AgeInMonths, prescribeContext.ClinicalPatient.Gender, prescribeContext.ProgramSetup.RationaleName);
		}

		private AcousticalSignal StIG2InsituOut(IPrescribeContext prescribeContext, Spectrum stIG, Spectrum input)
		{
			const double minimumReferenceFrequency = 122.32;
			const double maximumReferenceFrequency = 8175.2;

			var device = prescribeContext.SideInstrument().InstrumentKey;

			var specificationFreqs = AudiologicalConstants.StandardSpecificationFrequencies;

			// Both spectra are reduced to the standard specification frequencies between about 122
			// and 8175 Hz before transformation.
			var subsetStIG = stIG.GetSubsetSpectrumFromReferenceFrequencies(minimumReferenceFrequency, maximumReferenceFrequency, specificationFreqs);
			var subsetInput = input.GetSubsetSpectrumFromReferenceFrequencies(minimumReferenceFrequency, maximumReferenceFrequency, specificationFreqs);

			var env = new SimulationEnvironment
			{
				EnvironmentType = SimulationEnvironmentType.EstimatedInsitu,
				FittingRationaleName = prescribeContext.ProgramSetup.RationaleName,
				InstrumentKey = device,
				Side = prescribeContext.Side,
				AcousticsVerified = prescribeContext.SideInstrument().AcousticsVerified
			};

			// The input is wrapped as a dB SPL spectrum signal in the estimated in-situ
			// environment.
			var inputSignal = new InputSignal { MainSignal = new AcousticalSignal { EnvironmentType = SimulationEnvironmentType.EstimatedInsitu, Name = AcousticalSignalName.Spectrum, Unit = AcousticalUnit.dB_SPL, Values = new PhaseSpectrum(subsetInput) }, MainSource = InputSource.Spectrum };

			// Converts the input signal from estimated in-situ to the coupler environment.
			var input2 = acousticalTransformation.ConvertInputSignals(env, prescribeContext.ClinicalPatient, new[] { inputSignal }, SimulationEnvironmentType.Coupler);

			var combinedSpectrum = new AcousticalTransferFunction { EnvironmentType = SimulationEnvironmentType.EstimatedInsitu, InputName = AcousticalSignalName.TotalOutputComponent, Name = AcousticalTransferFunctionName.Gain, OutputName = AcousticalSignalName.GainplusLoss, Unit = AcousticalUnit.ft66, Values = new PhaseSpectrum(subsetStIG) };

			// Converts the gain to the coupler environment through the in-situ-to-ILM transfer,
			// using the same input signal.
			var gain = acousticalTransformation.ConvertGainBetweenEnvironments(env, prescribeContext.ClinicalPatient, new[] { inputSignal }, new[] { combinedSpectrum }, AcousticalTransferFunctionName.InsituToIlm, SimulationEnvironmentType.Coupler);

			// Only the first result of each conversion is used. Output is the converted input plus
			// the converted gain, named after the gain's output signal.
			var totalInsituInail = input2[0].InputSignal2.MainSignal + gain[0];
			totalInsituInail.Name = gain[0].OutputName;
			// Resamples the output back onto the full input frequencies, not the reduced subset.
			totalInsituInail.Values = new PhaseSpectrum(totalInsituInail.Values.ToFrequencies(input.Frequencies));

			return totalInsituInail;
		}

		private AcousticalSignal ConvertInsituDBUnit(IPrescribeContext prescribeContext, AcousticalSignal signal)
		{
			var env = new SimulationEnvironment { EnvironmentType = SimulationEnvironmentType.Coupler, FittingRationaleName = prescribeContext.ProgramSetup.RationaleName, InstrumentKey = prescribeContext.SideInstrument().InstrumentKey, AcousticsVerified = prescribeContext.SideInstrument().AcousticsVerified, Side = prescribeContext.Side };
			// Runs the signal through ConvertHearingLoss in the coupler environment and returns
			// the first converted signal.
			var outSignal = acousticalTransformation.ConvertHearingLoss(env, prescribeContext.ClinicalPatient, new[] { signal });
			return outSignal[0];
		}
	}
}
