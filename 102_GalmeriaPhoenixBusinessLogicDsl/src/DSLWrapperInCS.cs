/*
 * Builds hearing-aid prescription targets by holding fitting settings and native dsl_ data buffers
 * in one object and passing them to native dsl_ functions. Setters free any buffer they replace,
 * then store a new buffer or a mapped enum value. Prescribe runs DefineAssessment, the optional
 * custom BAHD device step, DefineTransforms, GenerateInputSignal and GenerateTargets in that
 * order, and keeps the resulting assessment and targets pointers. The Get methods ask the native
 * side for a report, copy it into a jagged double array and free the report in a finally block.
 * The second namespace holds exception types and a stack of handlers run on application domain
 * unload or process exit.
 */
namespace Galmeria.Phoenix.BusinessLogic.Dsl
{
	using global::System;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.InteropServices;

	[CLSCompliant(true)]
	public partial class DslmioWrapper : IDisposable
	{
		/// <summary>
		/// Age in months. It feeds the assessment, the overall-level input signal and every
		/// predicted transform report.
		/// </summary>
		private ushort ageInMonths;

		/// <summary>
		/// Transducer used for the audiogram. DefineAssessment and ApplyHTLReduction both branch on
		/// it.
		/// </summary>
		private dsl_transducer_type_t assessmentTransducer;

		private dsl_binaural_t binauralType;

		private dsl_circuit_type_t circuitType;

		private dsl_client_type_t clientType;

		private dsl_hearing_aid_style_t hearingAidStyle;

		private dsl_program_type_t programType;

		/// <summary>
		/// Applied with the RECD container in DefineTransforms. GetRecdTransformation also uses it,
		/// even when no RECD container is set.
		/// </summary>
		private dsl_acoustic_transform_procedures_type_t recdTransformProcedure;

		private dsl_acoustic_transform_procedures_type_t reugTransformProcedure;

		/// <summary>
		/// Overall speech level, used only while inputSignalLevels is null. The array overload of
		/// SetInputSignalLevel sets it to 0.
		/// </summary>
		private double overallInputSignalLevel;

		private dsl_verification_format_t verificationFormat;

		/// <summary>
		/// When true, each later Prescribe adds the custom BAHD device built from dfl and maxOutput
		/// to the new assessment.
		/// </summary>
		private bool isBahs;

		/// <summary>
		/// Passed to the native assessment in place of the UCL audiogram, but only for an ABR
		/// transducer with an AC audiogram in nHL.
		/// </summary>
		private unsafe _dsl_datacontainer_t* abrCorrections;

		/// <summary>
		/// Required by Prescribe: DefineAssessment throws while this is null. SetAudiogramAC leaves
		/// it null when given an empty first row.
		/// </summary>
		private unsafe _dsl_datacontainer_t* audiogramAC;

		private unsafe _dsl_datacontainer_t* audiogramBC;

		private unsafe _dsl_datacontainer_t* audiogramUCL;

		private unsafe _dsl_channel_array_t* channelLayout;

		private unsafe _dsl_container_t* compressionThresholds;

		private unsafe _dsl_container_t* expansionThresholds;

		/// <summary>
		/// User-defined input spectra. When non-null, GenerateInputSignal uses it instead of
		/// overallInputSignalLevel, and the two SetInputSignalLevel overloads switch between these
		/// modes.
		/// </summary>
		private unsafe _dsl_container_t* inputSignalLevels;

		private unsafe _dsl_container_t* recd;

		private unsafe _dsl_container_t* reug;

		private unsafe _dsl_container_t* rhcd;

		private unsafe _dsl_container_t* dfl;

		private unsafe _dsl_container_t* maxOutput;

		/// <summary>
		/// Owned result of the last Prescribe. GetAbrCorrection, GetAssessmentTransformation,
		/// GetHearingThreshold, GetLoudnessDiscomfortLevel and GetTargets read it.
		/// </summary>
		private unsafe _dsl_assessment_t* assessment;

		/// <summary>
		/// Owned targets from the last Prescribe. GetCompressionThresholds, GetRawCompressionRatio
		/// and GetTargets read it.
		/// </summary>
		private unsafe _dsl_dslmio_t* targets;

		/// <summary>
		/// Builds a new native assessment that the caller owns, from age, transducer, the AC and BC
		/// audiograms and the fourth-slot data chosen below.
		/// </summary>
		private unsafe _dsl_assessment_t* DefineAssessment()
		{
			// The fourth argument defaults to the UCL audiogram, which may be null.
			_dsl_datacontainer_t* ptr = audiogramUCL;
			if (audiogramAC == null)
			{
				throw new InvalidOperationException("DslmioWrapper::DefineAssessment(): No data on hearing thresholds.");
			}
			// Only the two ABR transducers swap the UCL data for abrCorrections, and only when the
			// AC audiogram is in nHL. Any other case, including an ABR transducer with another
			// unit, keeps UCL.
			switch (assessmentTransducer)
			{
			case dsl_transducer_type_t.DSL_IO_TRANSDUCER_ABR_INSERT:
			case dsl_transducer_type_t.DSL_IO_TRANSDUCER_ABR_HEADPHONE:
				if (audiogramAC->unit == dsl_nHL_unit())
				{
					ptr = abrCorrections;
				}
				break;
			}
			_dsl_assessment_t* result = dsl_define_assessment(ageInMonths, assessmentTransducer, audiogramAC, ptr, audiogramBC);
			// Keeps this instance reachable until the native call, which reads pointers it owns,
			// has returned. The same call closes most methods here.
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Registers the custom device from dfl and maxOutput on the given assessment. A nonzero
		/// native status counts as failure.
		/// </summary>
		private unsafe void DefineCustomBahdDevice(_dsl_assessment_t* assessment)
		{
			if (dsl_assessment_set_bahd_custom_device(assessment, dsl_bahd_devices.DSL_IO_BAHD_DEVICE_CUSTOM, dfl, maxOutput) != 0)
			{
				throw new InvalidOperationException("Failed to define custom BAHD device.");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds each acoustic transform whose container has been set, in RECD, REUG, RHCD order.
		/// Unset containers are skipped, and the first nonzero status throws, leaving any earlier
		/// transforms on the assessment.
		/// </summary>
		private unsafe void DefineTransforms(_dsl_assessment_t* assessment)
		{
			_dsl_container_t* ptr = recd;
			if (ptr != null && dsl_define_transform(assessment, ptr, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RECD, recdTransformProcedure) != 0)
			{
				throw new InvalidOperationException("Failed to define RECD transform.");
			}
			ptr = reug;
			if (ptr != null && dsl_define_transform(assessment, ptr, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG, reugTransformProcedure) != 0)
			{
				throw new InvalidOperationException("Failed to define REUG transform.");
			}
			ptr = rhcd;
			// RHCD has no procedure setting, so it is always defined with the not-applicable
			// procedure.
			if (ptr != null && dsl_define_transform(assessment, ptr, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RHCD, dsl_acoustic_transform_procedures_type_t.DSL_IO_PROCEDURE_NOT_APPLICABLE) != 0)
			{
				throw new InvalidOperationException("Failed to define RHCD transform.");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a new speech input signal that the caller must delete. The signal is shaped
		/// either by the user-defined spectra or by age and overall level.
		/// </summary>
		private unsafe _dsl_input_signal_t* GenerateInputSignal()
		{
			_dsl_input_signal_t* ptr = dsl_input_signal_new(dsl_SPEECH_signal());
			_dsl_container_t* userDefinedLevels = inputSignalLevels;
			if (userDefinedLevels != null)
			{
				if (dsl_input_signal_user_define_spectra(ptr, userDefinedLevels) != 0)
				{
					// The signal is deleted before throwing, because on this path the caller never
					// receives the pointer.
					dsl_input_signal_delete(ptr);
					throw new InvalidOperationException("Failed to generate input signal at user-defined level.");
				}
			}
			else if (dsl_input_signal_spectra_with_overall_level(ptr, ageInMonths, overallInputSignalLevel) != 0)
			{
				dsl_input_signal_delete(ptr);
				throw new InvalidOperationException("Failed to generate input signal at overall level of " + overallInputSignalLevel);
			}
			GC.KeepAlive(this);
			return ptr;
		}

		/// <summary>
		/// Combines the assessment and input signal with the program, client, binaural and circuit
		/// types and the channel, expansion and compression data. The caller owns the returned
		/// targets.
		/// </summary>
		private unsafe _dsl_dslmio_t* GenerateTargets(_dsl_assessment_t* assessment, _dsl_input_signal_t* inputSignal)
		{
			_dsl_dslmio_t* result = dsl_generate_targets(assessment, inputSignal, programType, clientType, binauralType, circuitType, channelLayout, expansionThresholds, compressionThresholds);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Defaults are 150 months, binaural, nonlinear, a pure-tone headphone transducer and
		/// 80/50/65 verification. Program type, client type and hearing aid style keep their
		/// default enum values.
		/// </summary>
		public DslmioWrapper()
		{
			InitializeDslMioPath();
			ageInMonths = 150;
			binauralType = dsl_binaural_t.DSL_IO_BINAURAL;
			circuitType = dsl_circuit_type_t.DSL_IO_NONLINEAR;
			assessmentTransducer = dsl_define_transducer("PureToneAudiometry", "Headphones");
			GC.KeepAlive(this);
			verificationFormat = dsl_verification_format_t.DSL_IO_VERIFICATION_80_50_65;
			// 40.001 lies inside the accepted range and clears inputSignalLevels, so the default
			// signal uses the overall level.
			SetInputSignalLevel(40.001);
		}

		/// <summary>
		/// Frees every owned native buffer and nulls each field so that no field points at freed
		/// memory. Dispose(true) calls it.
		/// </summary>
		private unsafe void ReleaseNativeData()
		{
			dsl_datacontainer_delete(abrCorrections);
			abrCorrections = null;
			dsl_datacontainer_delete(audiogramAC);
			audiogramAC = null;
			dsl_datacontainer_delete(audiogramBC);
			audiogramBC = null;
			dsl_datacontainer_delete(audiogramUCL);
			audiogramUCL = null;
			dsl_channel_array_delete(channelLayout);
			channelLayout = null;
			dsl_container_delete(compressionThresholds);
			compressionThresholds = null;
			dsl_container_delete(expansionThresholds);
			expansionThresholds = null;
			dsl_container_delete(inputSignalLevels);
			inputSignalLevels = null;
			dsl_container_delete(recd);
			recd = null;
			dsl_container_delete(reug);
			reug = null;
			dsl_container_delete(rhcd);
			rhcd = null;
			dsl_container_delete(dfl);
			dfl = null;
			dsl_container_delete(maxOutput);
			maxOutput = null;
			dsl_assessment_delete(assessment);
			assessment = null;
			dsl_dslmio_delete(targets);
			targets = null;
		}

		/// <summary>
		/// True only for four pairs: coupler 12_B_B or 12_B_D with the IEC 60318 transducer, and
		/// 12_A_B or 12_A_D with the ANSI 2019 transducer. For example, 12_A_B with IEC 60318 gives
		/// false. U1 marshals the result as a one-byte boolean.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ApplyHTLReduction()
		{
			byte result;
			if (recdTransformProcedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_B_B && assessmentTransducer == dsl_transducer_type_t.DSL_IO_TRANSDUCER_IEC_60318 || recdTransformProcedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_B_D && assessmentTransducer == dsl_transducer_type_t.DSL_IO_TRANSDUCER_IEC_60318 || recdTransformProcedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_A_B && assessmentTransducer == dsl_transducer_type_t.DSL_IO_TRANSDUCER_ANSI_2019 || recdTransformProcedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_RECD_COUPLER_12_A_D && assessmentTransducer == dsl_transducer_type_t.DSL_IO_TRANSDUCER_ANSI_2019)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return (byte)result != 0;
		}

		/// <summary>
		/// Needs a prior Prescribe. It copies the correction report of the current assessment.
		/// </summary>
		public unsafe double[][] GetAbrCorrection()
		{
			// Each report is allocated per call and owned here, so the finally block deletes it
			// even when the copy throws.
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_nhl_to_ehl_correction(assessment);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Same pattern as GetAbrCorrection, reporting the transform of the current assessment.
		/// </summary>
		public unsafe double[][] GetAssessmentTransformation()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_assessment_transform(assessment);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Depends only on age and recdTransformProcedure, not on Prescribe, so it works before any
		/// assessment exists.
		/// </summary>
		public unsafe double[][] GetRecdTransformation()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RECD, recdTransformProcedure);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Depends only on age and reugTransformProcedure, not on Prescribe.
		/// </summary>
		public unsafe double[][] GetReugTransformation()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG, reugTransformProcedure);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Reads targets, so it needs a prior Prescribe.
		/// </summary>
		public unsafe double[][] GetCompressionThresholds()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_compression_threshold_input(targets);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Builds a fresh input signal from the current level settings, so the result reflects
		/// setter changes without a Prescribe. The finally block frees both the signal and its
		/// sound-field data.
		/// </summary>
		public unsafe double[][] GetInputSignalSoundField()
		{
			_dsl_datacontainer_t* ptr = null;
			_dsl_input_signal_t* inputSignal = null;
			double[][] result;
			try
			{
				inputSignal = GenerateInputSignal();
				ptr = dsl_input_signal_get_soundfield_levels(inputSignal);
				// The sound-field result is a data container. Its first pointer-sized field is
				// read as a container pointer, and that container is what gets copied.
				double[][] result2 = ToJaggedArray(*(_dsl_container_t**)ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_datacontainer_delete(ptr);
				dsl_input_signal_delete(inputSignal);
			}
			return result;
		}

		/// <summary>
		/// Reports thresholds from the current assessment, unwrapping the data container as
		/// GetInputSignalSoundField does.
		/// </summary>
		public unsafe double[][] GetHearingThreshold()
		{
			_dsl_datacontainer_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_threshold(assessment);
				double[][] result2 = ToJaggedArray(*(_dsl_container_t**)ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_datacontainer_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Needs a prior Prescribe and unwraps the data container the same way.
		/// </summary>
		public unsafe double[][] GetLoudnessDiscomfortLevel()
		{
			_dsl_datacontainer_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_loudness_discomfort_level(assessment);
				double[][] result2 = ToJaggedArray(*(_dsl_container_t**)ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_datacontainer_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// The three predicted REUG getters differ only in their fixed procedure and ignore
		/// reugTransformProcedure.
		/// </summary>
		public unsafe double[][] GetPredictedReug0()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG, dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTU_DIFFUSE_FIELD);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		public unsafe double[][] GetPredictedReug45()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG, dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTE_FRONT_45);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		public unsafe double[][] GetPredictedReug90()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG, dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTU_FRONT_90);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Maps the setup string to a procedure for this call only; recdTransformProcedure is not
		/// changed. Mapping runs before the try, so a mapping failure allocates nothing.
		/// </summary>
		public unsafe double[][] GetPredictedRecd(string recdMeasurementSetup)
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			dsl_acoustic_transform_procedures_type_t procedure = MapRecdTransformProcedure(recdMeasurementSetup);
			try
			{
				ptr = dsl_report_predicted_transform(ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RECD, procedure);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Reads targets, so it needs a prior Prescribe.
		/// </summary>
		public unsafe double[][] GetRawCompressionRatio()
		{
			_dsl_container_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_raw_compression_ratio(targets);
				double[][] result2 = ToJaggedArray(ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_container_delete(ptr);
			}
			return result;
		}

		/// <summary>
		/// Combines assessment and targets with the verification format and hearing aid style. The
		/// last native argument is passed as null.
		/// </summary>
		public unsafe double[][] GetTargets()
		{
			_dsl_datacontainer_t* ptr = null;
			double[][] result;
			try
			{
				ptr = dsl_report_targets(assessment, targets, verificationFormat, hearingAidStyle, null);
				double[][] result2 = ToJaggedArray(*(_dsl_container_t**)ptr);
				GC.KeepAlive(this);
				result = result2;
			}
			finally
			{
				dsl_datacontainer_delete(ptr);
			}
			return result;
		}

		public double[] OneThirdFrequencies()
		{
			double[] result = GetOneThirdOctaveFrequencies();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Discards the previous assessment and targets first, so a failure in any later step
		/// leaves no stale results for the Get methods.
		/// </summary>
		public unsafe void Prescribe()
		{
			dsl_assessment_delete(assessment);
			assessment = null;
			dsl_dslmio_delete(targets);
			targets = null;
			_dsl_input_signal_t* ptr = null;
			try
			{
				// The new assessment is stored in the field at once. If a later step throws, it is
				// still owned and freed by the next Prescribe or Dispose.
				_dsl_assessment_t* newAssessment = (assessment = DefineAssessment());
				if (isBahs)
				{
					DefineCustomBahdDevice(newAssessment);
				}
				DefineTransforms(assessment);
				// The input signal is needed only to generate targets. The finally block deletes
				// it whether or not generation succeeded.
				ptr = GenerateInputSignal();
				targets = GenerateTargets(assessment, ptr);
			}
			finally
			{
				dsl_input_signal_delete(ptr);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Frees the old corrections and stores the new data tagged with the HL unit.
		/// </summary>
		public unsafe void SetABRCorrection(double[][] audiogram)
		{
			dsl_datacontainer_delete(abrCorrections);
			abrCorrections = CreateDataContainer(audiogram, dsl_HL_unit());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// There is no range check, and the cast keeps the low 16 bits: 150 stays 150, 65536
		/// becomes 0 and -1 becomes 65535.
		/// </summary>
		public void SetAge(int ageInMonths)
		{
			this.ageInMonths = (ushort)ageInMonths;
		}

		/// <summary>
		/// Each audiogram goes through its own setter with the shared unit, so an empty first row
		/// clears only that audiogram.
		/// </summary>
		public void SetAudiograms(double[][] ac, double[][] bc, double[][] ucl, string audiometryUnit)
		{
			SetAudiogramAC(ac, audiometryUnit);
			SetAudiogramBC(bc, audiometryUnit);
			SetAudiogramUCL(ucl, audiometryUnit);
		}

		/// <summary>
		/// An empty first row clears the AC audiogram, which makes the next Prescribe throw. A null
		/// array, or one with no rows, throws after the old audiogram has already been freed.
		/// </summary>
		public unsafe void SetAudiogramAC(double[][] audiogram, string audiometryUnit)
		{
			dsl_datacontainer_delete(audiogramAC);
			audiogramAC = null;
			if (audiogram[0].Length > 0)
			{
				audiogramAC = CreateAudiogram(audiogram, audiometryUnit);
			}
			else
			{
				audiogramAC = null;
			}
		}

		public unsafe void SetAudiogramBC(double[][] audiogram, string audiometryUnit)
		{
			dsl_datacontainer_delete(audiogramBC);
			audiogramBC = null;
			if (audiogram[0].Length > 0)
			{
				audiogramBC = CreateAudiogram(audiogram, audiometryUnit);
			}
			else
			{
				audiogramBC = null;
			}
		}

		public unsafe void SetAudiogramUCL(double[][] audiogram, string audiometryUnit)
		{
			dsl_datacontainer_delete(audiogramUCL);
			audiogramUCL = null;
			if (audiogram[0].Length > 0)
			{
				audiogramUCL = CreateAudiogram(audiogram, audiometryUnit);
			}
			else
			{
				audiogramUCL = null;
			}
		}

		/// <summary>
		/// Maps the method and transducer strings to a native transducer type. The constructor uses
		/// "PureToneAudiometry" with "Headphones".
		/// </summary>
		public void SetAudiometryMeasurementMethod(string audiometryMethod, string audiometryTransducer)
		{
			assessmentTransducer = dsl_define_transducer(audiometryMethod, audiometryTransducer);
			GC.KeepAlive(this);
		}

		public void SetBinauralType([MarshalAs(UnmanagedType.U1)] bool isBinaural)
		{
			if (isBinaural)
			{
				binauralType = dsl_binaural_t.DSL_IO_BINAURAL;
			}
			else
			{
				binauralType = dsl_binaural_t.DSL_IO_MONAURAL;
			}
		}

		/// <summary>
		/// Frees the old layout and builds a channel array from the crossover frequencies.
		/// GenerateTargets passes it as the channel layout.
		/// </summary>
		public unsafe void SetChannelLayout(double[] crossoverFrequencies)
		{
			dsl_channel_array_delete(channelLayout);
			channelLayout = CreateChannelArray(crossoverFrequencies);
			GC.KeepAlive(this);
		}

		public void SetCircuitIsLinear([MarshalAs(UnmanagedType.U1)] bool isLinear)
		{
			if (isLinear)
			{
				circuitType = dsl_circuit_type_t.DSL_IO_LINEAR;
			}
			else
			{
				circuitType = dsl_circuit_type_t.DSL_IO_NONLINEAR;
			}
		}

		public void SetClientType(string rationale)
		{
			clientType = dsl_define_client_type(rationale);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// GenerateTargets uses these on the next Prescribe.
		/// </summary>
		public unsafe void SetCompressionThresholds(double[][] compressionThresholds)
		{
			dsl_container_delete(this.compressionThresholds);
			this.compressionThresholds = CreateContainer(compressionThresholds);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Turns on the BAHD step for every later Prescribe and replaces both device containers.
		/// </summary>
		public unsafe void SetCustomBahsDevice(double[][] dfl, double[][] maxOutput)
		{
			isBahs = true;
			dsl_container_delete(this.dfl);
			this.dfl = CreateContainer(dfl);
			dsl_container_delete(this.maxOutput);
			this.maxOutput = CreateContainer(maxOutput);
			GC.KeepAlive(this);
		}

		public unsafe void SetExpansionThresholds(double[][] expansionThresholds)
		{
			dsl_container_delete(this.expansionThresholds);
			this.expansionThresholds = CreateContainer(expansionThresholds);
			GC.KeepAlive(this);
		}

		public void SetHearingAidStyle(string dslStyle)
		{
			hearingAidStyle = dsl_map_to_hearing_aid_style(dslStyle);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Switches to user-defined spectra: overallInputSignalLevel is zeroed and
		/// GenerateInputSignal then uses this container.
		/// </summary>
		public unsafe void SetInputSignalLevel(double[][] inputLevels)
		{
			overallInputSignalLevel = 0.0;
			dsl_container_delete(inputSignalLevels);
			inputSignalLevels = CreateContainer(inputLevels);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Switches to overall-level mode. The accepted range is 40 inclusive to 85 exclusive: 39.9
		/// and 85 throw, 84.9 is kept, and exactly 40 is stored as 40.001. Any user-defined spectra
		/// are freed.
		/// </summary>
		public unsafe void SetInputSignalLevel(double level)
		{
			if (level < 40.0 || level >= 85.0)
			{
				throw new ArgumentException("Overall input signal levels must be between 40 and 85.", "level");
			}
			if (level == 40.0)
			{
				level = 40.001;
			}
			dsl_container_delete(inputSignalLevels);
			inputSignalLevels = null;
			overallInputSignalLevel = level;
		}

		public void SetProgramIsNoise([MarshalAs(UnmanagedType.U1)] bool isNoise)
		{
			if (isNoise)
			{
				programType = dsl_program_type_t.DSL_IO_NOISE;
			}
			else
			{
				programType = dsl_program_type_t.DSL_IO_NON_NOISE;
			}
		}

		/// <summary>
		/// Replaces the RECD data and sets its procedure from the coupler configuration in one
		/// call, so data and procedure stay paired.
		/// </summary>
		public unsafe void SetRecd(double[][] recd, string couplerConfiguration)
		{
			dsl_container_delete(this.recd);
			this.recd = CreateContainer(recd);
			recdTransformProcedure = MapRecdTransformProcedure(couplerConfiguration);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Changes only the procedure, which also affects GetRecdTransformation and
		/// ApplyHTLReduction. The RECD data is left as it is.
		/// </summary>
		public void SetRecdTransformProcedure(string couplerConfiguration)
		{
			recdTransformProcedure = MapRecdTransformProcedure(couplerConfiguration);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the REUG data and sets its procedure from the free-field angle in one call.
		/// </summary>
		public unsafe void SetReug(double[][] reug, string freeFieldAngle)
		{
			dsl_container_delete(this.reug);
			this.reug = CreateContainer(reug);
			reugTransformProcedure = MapReugTransformProcedure(freeFieldAngle);
			GC.KeepAlive(this);
		}

		public unsafe void SetRhcd(double[][] rhcd)
		{
			dsl_container_delete(this.rhcd);
			this.rhcd = CreateContainer(rhcd);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// GetTargets reads the mapped format.
		/// </summary>
		public void SetVerificationFormat(string verificationFormat)
		{
			this.verificationFormat = MapVerificationFormat(verificationFormat);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Native buffers are freed only when disposing is true; a false call does nothing here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseNativeData();
			}
		}

		/// <summary>
		/// Frees native data and suppresses finalization of this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}

namespace CrtImplementationDetails
{
	using global::System;
	using global::System.Collections;
	using global::System.Runtime.CompilerServices;
	using global::System.Runtime.ConstrainedExecution;
	using global::System.Runtime.InteropServices;
	using global::System.Runtime.Serialization;
	using global::System.Security;
	using global::System.Threading;

	/// <summary>
	/// Exception type with a message constructor, a message-and-inner constructor and a
	/// serialization constructor.
	/// </summary>
	[Serializable]
	internal class Exception : global::System.Exception
	{
		protected Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public Exception(string message, global::System.Exception innerException)
			: base(message, innerException)
		{
		}

		public Exception(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Exception for a module that failed to load. Nested is message text for a second failure
	/// raised after the first.
	/// </summary>
	[Serializable]
	internal class ModuleLoadException : global::System.Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, global::System.Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Carries the primary failure as InnerException and a later one as NestedException, and keeps
	/// the nested one across serialization.
	/// </summary>
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// Placeholders: 0 is the type, 1 the message, 2 the primary exception text and 3 the
		/// nested exception text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private global::System.Exception nestedException;

		/// <summary>
		/// Restores the nested exception that GetObjectData stored under the NestedException key.
		/// </summary>
		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			Type typeFromHandle = typeof(global::System.Exception);
			string name = "NestedException";
			NestedException = (global::System.Exception)info.GetValue(name, typeFromHandle);
			GC.KeepAlive(this);
		}

		public ModuleLoadExceptionHandlerException(string message, global::System.Exception innerException, global::System.Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public global::System.Exception NestedException
		{
			get
			{
				return nestedException;
			}
			set
			{
				nestedException = value;
			}
		}

		/// <summary>
		/// A null inner exception, nested exception or message becomes an empty string, so the
		/// format always receives four values.
		/// </summary>
		public override string ToString()
		{
			string innerExceptionText;
			if (InnerException != null)
			{
				innerExceptionText = InnerException.ToString();
			}
			else
			{
				innerExceptionText = string.Empty;
			}
			string nestedExceptionText;
			if (NestedException != null)
			{
				nestedExceptionText = NestedException.ToString();
			}
			else
			{
				nestedExceptionText = string.Empty;
			}
			string message = Message ?? string.Empty;
			string result = string.Format(formatString, GetType(), message, innerExceptionText ?? string.Empty, nestedExceptionText ?? string.Empty);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Writes the nested exception, typed as System.Exception, under the key the serialization
		/// constructor reads.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Type typeFromHandle = typeof(global::System.Exception);
			global::System.Exception value = NestedException;
			info.AddValue("NestedException", value, typeFromHandle);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Stack of EventHandler callbacks held by a single static instance and run on domain unload or
	/// process exit. One lock guards both pushes and the run.
	/// </summary>
	internal class ModuleUninitializer : Stack
	{
		private static object @lock;

		internal static ModuleUninitializer _ModuleUninitializer;

		/// <summary>
		/// Prepares the handler delegate and pushes it under the lock, so a push cannot interleave
		/// with a running unload pass.
		/// </summary>
		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		/// <summary>
		/// Creates the lock before the singleton, because the instance constructor subscribes the
		/// handler that uses it.
		/// </summary>
		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		/// <summary>
		/// The same method handles both events, and nothing in it removes handlers after they run.
		/// </summary>
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler value = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}

		/// <summary>
		/// Runs every registered handler with the event's source and arguments while holding the
		/// lock. Stack enumeration yields the last pushed handler first, so handlers run in reverse
		/// order of registration.
		/// </summary>
		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}

	/// <summary>
	/// Exception type with a parameterless constructor, a serialization constructor and no message
	/// of its own.
	/// </summary>
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : global::System.Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
