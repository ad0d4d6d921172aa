// Stand-in for the native DSL m[i/o] library (dslmio): a plain prescription (half-gain targets) that lets the DSL wrapper of part 102 run. Not the DSL v5 algorithm.
using System;
using System.Linq;
using System.Runtime.InteropServices;

public static unsafe class DslMioNative
{
    private const int HLUnit = 1;
    private const int NHLUnit = 2;
    private const int SpeechSignal = 1;

    /// <summary>One-third-octave frequencies (Hz) the library reports on.</summary>
    private static readonly double[] ThirdOctaveFrequencies = { 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

    public static int dsl_HL_unit() => HLUnit;

    public static int dsl_nHL_unit() => NHLUnit;

    public static int dsl_SPEECH_signal() => SpeechSignal;

    public static dsl_transducer_type_t dsl_define_transducer(string measurementMethod, string transducer)
    {
        var abr = measurementMethod != null && measurementMethod.IndexOf("ABR", StringComparison.OrdinalIgnoreCase) >= 0;
        var insert = transducer != null && transducer.IndexOf("Insert", StringComparison.OrdinalIgnoreCase) >= 0;
        if (abr)
        {
            return insert ? dsl_transducer_type_t.DSL_IO_TRANSDUCER_ABR_INSERT : dsl_transducer_type_t.DSL_IO_TRANSDUCER_ABR_HEADPHONE;
        }

        if (transducer != null && transducer.IndexOf("Bone", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return dsl_transducer_type_t.DSL_IO_TRANSDUCER_BONE;
        }

        if (transducer != null && transducer.IndexOf("SoundField", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return dsl_transducer_type_t.DSL_IO_TRANSDUCER_SOUNDFIELD;
        }

        return insert ? dsl_transducer_type_t.DSL_IO_TRANSDUCER_INSERT : dsl_transducer_type_t.DSL_IO_TRANSDUCER_HEADPHONE;
    }

    public static dsl_client_type_t dsl_define_client_type(string rationale)
    {
        return rationale != null && rationale.IndexOf("Adult", StringComparison.OrdinalIgnoreCase) >= 0
            ? dsl_client_type_t.DSL_IO_ADULT
            : dsl_client_type_t.DSL_IO_PEDIATRIC;
    }

    public static dsl_hearing_aid_style_t dsl_map_to_hearing_aid_style(string style)
    {
        foreach (dsl_hearing_aid_style_t value in Enum.GetValues(typeof(dsl_hearing_aid_style_t)))
        {
            if (style != null && style.IndexOf(value.ToString().Substring("DSL_IO_".Length), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return value;
            }
        }

        return dsl_hearing_aid_style_t.DSL_IO_BTE;
    }

    // ---- containers -------------------------------------------------------------------------

    /// <summary>A new table of the given size, zero-filled.</summary>
    public static _dsl_container_t* dsl_container_new(int rows, int columns)
    {
        var container = (_dsl_container_t*)Marshal.AllocHGlobal(sizeof(_dsl_container_t));
        container->rows = rows;
        container->columns = columns;
        container->values = (double*)Marshal.AllocHGlobal(sizeof(double) * Math.Max(1, rows * columns));
        for (var i = 0; i < rows * columns; i++)
        {
            container->values[i] = 0;
        }

        return container;
    }

    public static double dsl_container_get(_dsl_container_t* container, int row, int column) => container->values[row * container->columns + column];

    public static void dsl_container_set(_dsl_container_t* container, int row, int column, double value) => container->values[row * container->columns + column] = value;

    public static _dsl_datacontainer_t* dsl_datacontainer_new(_dsl_container_t* container, int unit)
    {
        var data = (_dsl_datacontainer_t*)Marshal.AllocHGlobal(sizeof(_dsl_datacontainer_t));
        data->container = container;
        data->unit = unit;
        return data;
    }

    public static _dsl_channel_array_t* dsl_channel_array_new(double[] crossoverFrequencies)
    {
        var channels = (_dsl_channel_array_t*)Marshal.AllocHGlobal(sizeof(_dsl_channel_array_t));
        channels->count = crossoverFrequencies.Length;
        channels->crossoverFrequencies = (double*)Marshal.AllocHGlobal(sizeof(double) * Math.Max(1, crossoverFrequencies.Length));
        for (var i = 0; i < crossoverFrequencies.Length; i++)
        {
            channels->crossoverFrequencies[i] = crossoverFrequencies[i];
        }

        return channels;
    }

    public static void dsl_container_delete(_dsl_container_t* container)
    {
        if (container == null)
        {
            return;
        }

        Marshal.FreeHGlobal((IntPtr)container->values);
        Marshal.FreeHGlobal((IntPtr)container);
    }

    public static void dsl_datacontainer_delete(_dsl_datacontainer_t* data)
    {
        if (data == null)
        {
            return;
        }

        dsl_container_delete(data->container);
        Marshal.FreeHGlobal((IntPtr)data);
    }

    public static void dsl_channel_array_delete(_dsl_channel_array_t* channels)
    {
        if (channels == null)
        {
            return;
        }

        Marshal.FreeHGlobal((IntPtr)channels->crossoverFrequencies);
        Marshal.FreeHGlobal((IntPtr)channels);
    }

    // ---- assessment ---------------------------------------------------------------------------

    public static _dsl_assessment_t* dsl_define_assessment(ushort ageInMonths, dsl_transducer_type_t transducer, _dsl_datacontainer_t* ac, _dsl_datacontainer_t* ucl, _dsl_datacontainer_t* bc)
    {
        var assessment = (_dsl_assessment_t*)Marshal.AllocHGlobal(sizeof(_dsl_assessment_t));
        *assessment = default;
        assessment->ageInMonths = ageInMonths;
        assessment->transducer = transducer;
        assessment->ac = ac == null ? null : Copy(ac->container);
        assessment->acUnit = ac == null ? HLUnit : ac->unit;
        assessment->ucl = ucl == null ? null : Copy(ucl->container);
        assessment->bc = bc == null ? null : Copy(bc->container);
        return assessment;
    }

    public static int dsl_assessment_set_bahd_custom_device(_dsl_assessment_t* assessment, dsl_bahd_devices device, _dsl_container_t* dfl, _dsl_container_t* maxOutput)
    {
        if (assessment == null || device != dsl_bahd_devices.DSL_IO_BAHD_DEVICE_CUSTOM || dfl == null || maxOutput == null)
        {
            return 1;
        }

        assessment->isBahd = 1;
        assessment->dfl = Copy(dfl);
        assessment->maxOutput = Copy(maxOutput);
        return 0;
    }

    public static int dsl_define_transform(_dsl_assessment_t* assessment, _dsl_container_t* transform, dsl_acoustic_transform_type_t type, dsl_acoustic_transform_procedures_type_t procedure)
    {
        if (assessment == null || transform == null || transform->rows < 2)
        {
            return 1;
        }

        switch (type)
        {
            case dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RECD:
                dsl_container_delete(assessment->recd);
                assessment->recd = Copy(transform);
                break;
            case dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG:
                dsl_container_delete(assessment->reug);
                assessment->reug = Copy(transform);
                break;
            default:
                dsl_container_delete(assessment->rhcd);
                assessment->rhcd = Copy(transform);
                break;
        }

        return 0;
    }

    public static void dsl_assessment_delete(_dsl_assessment_t* assessment)
    {
        if (assessment == null)
        {
            return;
        }

        dsl_container_delete(assessment->ac);
        dsl_container_delete(assessment->ucl);
        dsl_container_delete(assessment->bc);
        dsl_container_delete(assessment->recd);
        dsl_container_delete(assessment->reug);
        dsl_container_delete(assessment->rhcd);
        dsl_container_delete(assessment->dfl);
        dsl_container_delete(assessment->maxOutput);
        Marshal.FreeHGlobal((IntPtr)assessment);
    }

    // ---- input signal -------------------------------------------------------------------------

    public static _dsl_input_signal_t* dsl_input_signal_new(int signalType)
    {
        var signal = (_dsl_input_signal_t*)Marshal.AllocHGlobal(sizeof(_dsl_input_signal_t));
        signal->signalType = signalType;
        signal->spectrum = null;
        return signal;
    }

    public static int dsl_input_signal_user_define_spectra(_dsl_input_signal_t* signal, _dsl_container_t* spectra)
    {
        if (signal == null || spectra == null || spectra->rows < 2)
        {
            return 1;
        }

        dsl_container_delete(signal->spectrum);
        signal->spectrum = Copy(spectra);
        return 0;
    }

    /// <summary>
    /// A speech spectrum of the given overall level: flat to 500 Hz, falling 6 dB per octave
    /// above it, scaled so its one-third-octave bands add up to the overall level.
    /// </summary>
    public static int dsl_input_signal_spectra_with_overall_level(_dsl_input_signal_t* signal, ushort ageInMonths, double overallLevel)
    {
        if (signal == null || overallLevel < 40 || overallLevel >= 85)
        {
            return 1;
        }

        var shape = ThirdOctaveFrequencies.Select(f => f <= 500 ? 0 : -6 * Math.Log(f / 500, 2)).ToArray();
        var total = 10 * Math.Log10(shape.Sum(s => Math.Pow(10, s / 10)));
        var spectrum = dsl_container_new(2, ThirdOctaveFrequencies.Length);
        for (var i = 0; i < ThirdOctaveFrequencies.Length; i++)
        {
            dsl_container_set(spectrum, 0, i, ThirdOctaveFrequencies[i]);
            dsl_container_set(spectrum, 1, i, overallLevel - total + shape[i]);
        }

        dsl_container_delete(signal->spectrum);
        signal->spectrum = spectrum;
        return 0;
    }

    public static _dsl_datacontainer_t* dsl_input_signal_get_soundfield_levels(_dsl_input_signal_t* signal)
    {
        return signal == null || signal->spectrum == null ? null : dsl_datacontainer_new(Copy(signal->spectrum), HLUnit);
    }

    public static void dsl_input_signal_delete(_dsl_input_signal_t* signal)
    {
        if (signal == null)
        {
            return;
        }

        dsl_container_delete(signal->spectrum);
        Marshal.FreeHGlobal((IntPtr)signal);
    }

    // ---- targets ------------------------------------------------------------------------------

    /// <summary>
    /// Half-gain targets: at each audiogram frequency the aided response is the input speech
    /// level plus half the hearing level (linear circuit) or, for a nonlinear circuit, that gain
    /// compressed above 50 dB input by a ratio growing with the loss.
    /// </summary>
    public static _dsl_dslmio_t* dsl_generate_targets(_dsl_assessment_t* assessment, _dsl_input_signal_t* inputSignal, dsl_program_type_t programType,
        dsl_client_type_t clientType, dsl_binaural_t binauralType, dsl_circuit_type_t circuitType, _dsl_channel_array_t* channels,
        _dsl_container_t* expansionThresholds, _dsl_container_t* compressionThresholds)
    {
        if (assessment == null || assessment->ac == null || inputSignal == null || inputSignal->spectrum == null)
        {
            return null;
        }

        // clientType, channels and expansionThresholds are never read in this stub, so adult and
        // child clients get the same targets; DSL v5 prescribes different targets for adults and
        // children.
        var frequencyCount = assessment->ac->columns;
        var targets = dsl_container_new(2, frequencyCount);
        var insertionGain = dsl_container_new(2, frequencyCount);
        var compressionThresholdInput = dsl_container_new(2, frequencyCount);
        var compressionRatio = dsl_container_new(2, frequencyCount);
        for (var i = 0; i < frequencyCount; i++)
        {
            var frequency = dsl_container_get(assessment->ac, 0, i);
            var hearingLevel = Math.Max(0, dsl_container_get(assessment->ac, 1, i));
            var input = ValueAt(inputSignal->spectrum, frequency);
            var ratio = circuitType == dsl_circuit_type_t.DSL_IO_LINEAR ? 1.0 : 1.0 + (hearingLevel / 100.0);
            var threshold = compressionThresholds != null ? ValueAt(compressionThresholds, frequency) : 50.0;
            var gain = hearingLevel / 2;
            if (programType == dsl_program_type_t.DSL_IO_NOISE)
            {
                gain -= 5;
            }

            if (binauralType == dsl_binaural_t.DSL_IO_BINAURAL)
            {
                gain -= 3;
            }

            var output = input > threshold ? threshold + gain + ((input - threshold) / ratio) : input + gain;
            dsl_container_set(targets, 0, i, frequency);
            dsl_container_set(targets, 1, i, output);
            dsl_container_set(insertionGain, 0, i, frequency);
            dsl_container_set(insertionGain, 1, i, output - input);
            dsl_container_set(compressionThresholdInput, 0, i, frequency);
            dsl_container_set(compressionThresholdInput, 1, i, threshold);
            dsl_container_set(compressionRatio, 0, i, frequency);
            dsl_container_set(compressionRatio, 1, i, ratio);
        }

        var result = (_dsl_dslmio_t*)Marshal.AllocHGlobal(sizeof(_dsl_dslmio_t));
        result->targets = targets;
        result->insertionGain = insertionGain;
        result->compressionThresholdInput = compressionThresholdInput;
        result->compressionRatio = compressionRatio;
        return result;
    }

    public static void dsl_dslmio_delete(_dsl_dslmio_t* targets)
    {
        if (targets == null)
        {
            return;
        }

        dsl_container_delete(targets->targets);
        dsl_container_delete(targets->insertionGain);
        dsl_container_delete(targets->compressionThresholdInput);
        dsl_container_delete(targets->compressionRatio);
        Marshal.FreeHGlobal((IntPtr)targets);
    }

    // ---- reports ------------------------------------------------------------------------------

    /// <summary>The aided response (REAR and SPL formats) or, in the 80/50/65 format, the insertion gain.</summary>
    public static _dsl_datacontainer_t* dsl_report_targets(_dsl_assessment_t* assessment, _dsl_dslmio_t* targets, dsl_verification_format_t format, dsl_hearing_aid_style_t style, void* reserved)
    {
        if (targets == null)
        {
            return null;
        }

        return dsl_datacontainer_new(Copy(format == dsl_verification_format_t.DSL_IO_VERIFICATION_80_50_65 ? targets->insertionGain : targets->targets), HLUnit);
    }

    public static _dsl_container_t* dsl_report_compression_threshold_input(_dsl_dslmio_t* targets) => targets == null ? null : Copy(targets->compressionThresholdInput);

    public static _dsl_container_t* dsl_report_raw_compression_ratio(_dsl_dslmio_t* targets) => targets == null ? null : Copy(targets->compressionRatio);

    public static _dsl_datacontainer_t* dsl_report_threshold(_dsl_assessment_t* assessment)
    {
        return assessment == null || assessment->ac == null ? null : dsl_datacontainer_new(Copy(assessment->ac), assessment->acUnit);
    }

    /// <summary>The measured UCL, else one estimated from the thresholds (100 dB plus a fifth of the loss above 40 dB).</summary>
    public static _dsl_datacontainer_t* dsl_report_loudness_discomfort_level(_dsl_assessment_t* assessment)
    {
        if (assessment == null || assessment->ac == null)
        {
            return null;
        }

        if (assessment->ucl != null)
        {
            return dsl_datacontainer_new(Copy(assessment->ucl), HLUnit);
        }

        var ucl = Copy(assessment->ac);
        for (var i = 0; i < ucl->columns; i++)
        {
            dsl_container_set(ucl, 1, i, 100 + (Math.Max(0, dsl_container_get(ucl, 1, i) - 40) / 5));
        }

        return dsl_datacontainer_new(ucl, HLUnit);
    }

    /// <summary>The correction from nHL to eHL: 15 dB at 500 Hz falling to 5 dB at 4 kHz.</summary>
    public static _dsl_container_t* dsl_report_nhl_to_ehl_correction(_dsl_assessment_t* assessment)
    {
        var frequencies = new double[] { 500, 1000, 2000, 4000 };
        var corrections = new double[] { 15, 10, 10, 5 };
        return Table(frequencies, corrections);
    }

    public static _dsl_container_t* dsl_report_assessment_transform(_dsl_assessment_t* assessment)
    {
        if (assessment == null)
        {
            return null;
        }

        return assessment->recd != null ? Copy(assessment->recd) : dsl_report_predicted_transform((ushort)assessment->ageInMonths, dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_RECD, dsl_acoustic_transform_procedures_type_t.DSL_IO_PROCEDURE_NOT_APPLICABLE);
    }

    /// <summary>
    /// Age-predicted transforms: the RECD grows with frequency and is larger for small ears
    /// (it shrinks towards the adult value over the first five years); the REUG has the ear-canal
    /// resonance near 2.7 kHz, lowered for 45 and 90 degree incidence.
    /// </summary>
    public static _dsl_container_t* dsl_report_predicted_transform(ushort ageInMonths, dsl_acoustic_transform_type_t type, dsl_acoustic_transform_procedures_type_t procedure)
    {
        var values = new double[ThirdOctaveFrequencies.Length];
        var childExtra = Math.Max(0, 60 - ageInMonths) / 60.0 * 6;
        for (var i = 0; i < ThirdOctaveFrequencies.Length; i++)
        {
            var octavesFrom250 = Math.Log(ThirdOctaveFrequencies[i] / 250, 2);
            if (type == dsl_acoustic_transform_type_t.DSL_IO_ACOUSTIC_TRANSFORM_REUG)
            {
                var resonance = 15 * Math.Exp(-Math.Pow(Math.Log(ThirdOctaveFrequencies[i] / 2700, 2), 2));
                var incidence = procedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTE_FRONT_45 ? -2
                    : procedure == dsl_acoustic_transform_procedures_type_t.DSL_IO_REAG_BTU_FRONT_90 ? -4 : 0;
                values[i] = resonance + incidence;
            }
            else
            {
                values[i] = 3 + (2.5 * octavesFrom250) + childExtra;
            }
        }

        return Table(ThirdOctaveFrequencies, values);
    }

    // ---- helpers ------------------------------------------------------------------------------

    private static _dsl_container_t* Table(double[] frequencies, double[] values)
    {
        var table = dsl_container_new(2, frequencies.Length);
        for (var i = 0; i < frequencies.Length; i++)
        {
            dsl_container_set(table, 0, i, frequencies[i]);
            dsl_container_set(table, 1, i, values[i]);
        }

        return table;
    }

    private static _dsl_container_t* Copy(_dsl_container_t* source)
    {
        if (source == null)
        {
            return null;
        }

        var copy = dsl_container_new(source->rows, source->columns);
        Buffer.MemoryCopy(source->values, copy->values, sizeof(double) * source->rows * source->columns, sizeof(double) * source->rows * source->columns);
        return copy;
    }

    /// <summary>The value (row 1) at a frequency, interpolated linearly, flat outside the table.</summary>
    private static double ValueAt(_dsl_container_t* table, double frequency)
    {
        var count = table->columns;
        if (frequency <= dsl_container_get(table, 0, 0))
        {
            return dsl_container_get(table, 1, 0);
        }

        for (var i = 1; i < count; i++)
        {
            var upper = dsl_container_get(table, 0, i);
            if (frequency <= upper)
            {
                var lower = dsl_container_get(table, 0, i - 1);
                var fraction = (frequency - lower) / (upper - lower);
                return dsl_container_get(table, 1, i - 1) + (fraction * (dsl_container_get(table, 1, i) - dsl_container_get(table, 1, i - 1)));
            }
        }

        return dsl_container_get(table, 1, count - 1);
    }
}
