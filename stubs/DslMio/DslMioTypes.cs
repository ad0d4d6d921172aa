// Stand-in for the native DSL m[i/o] library (dslmio): the C types the DSL wrapper (part 102) uses. The library itself is outside code no registry serves.
using System.Runtime.InteropServices;

/// <summary>
/// Declares enums and sequential-layout structs shaped as C types for fitting input and output. No
/// enum member has an explicit value, so each is numbered from 0 in declaration order. The structs
/// hold raw pointers to tables of doubles, so reading or filling them needs an unsafe context.
/// </summary>
public enum dsl_transducer_type_t
{
    DSL_IO_TRANSDUCER_HEADPHONE,
    DSL_IO_TRANSDUCER_INSERT,
    DSL_IO_TRANSDUCER_SOUNDFIELD,
    DSL_IO_TRANSDUCER_ABR_HEADPHONE,
    DSL_IO_TRANSDUCER_ABR_INSERT,
    DSL_IO_TRANSDUCER_BONE,
    DSL_IO_TRANSDUCER_ANSI_2019,
    DSL_IO_TRANSDUCER_IEC_60318
}

public enum dsl_binaural_t { DSL_IO_MONAURAL, DSL_IO_BINAURAL }

public enum dsl_circuit_type_t { DSL_IO_LINEAR, DSL_IO_NONLINEAR }

public enum dsl_client_type_t { DSL_IO_PEDIATRIC, DSL_IO_ADULT }

public enum dsl_program_type_t { DSL_IO_NON_NOISE, DSL_IO_NOISE }

public enum dsl_hearing_aid_style_t { DSL_IO_BTE, DSL_IO_ITE, DSL_IO_ITC, DSL_IO_CIC, DSL_IO_BAHD }

public enum dsl_verification_format_t { DSL_IO_VERIFICATION_80_50_65, DSL_IO_VERIFICATION_REAR, DSL_IO_VERIFICATION_SPL }

public enum dsl_bahd_devices { DSL_IO_BAHD_DEVICE_NONE, DSL_IO_BAHD_DEVICE_CUSTOM }

public enum dsl_acoustic_transform_type_t
{
    DSL_IO_ACOUSTIC_TRANSFORM_RECD,
    DSL_IO_ACOUSTIC_TRANSFORM_REUG,
    DSL_IO_ACOUSTIC_TRANSFORM_RHCD
}

public enum dsl_acoustic_transform_procedures_type_t
{
    DSL_IO_PROCEDURE_NOT_APPLICABLE,
    DSL_IO_RECD_COUPLER_12_A_B,
    DSL_IO_RECD_COUPLER_12_A_D,
    DSL_IO_RECD_COUPLER_12_B_B,
    DSL_IO_RECD_COUPLER_12_B_D,
    DSL_IO_REAG_BTU_DIFFUSE_FIELD,
    DSL_IO_REAG_BTE_FRONT_45,
    DSL_IO_REAG_BTU_FRONT_90
}

/// <summary>A table of doubles, row-major: row 0 the frequencies, the other rows values.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_container_t
{
    public int rows;
    public int columns;
    public double* values;
}

/// <summary>A table with the unit its values are in.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_datacontainer_t
{
    public _dsl_container_t* container;
    public int unit;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_channel_array_t
{
    public int count;
    public double* crossoverFrequencies;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_assessment_t
{
    public int ageInMonths;
    public dsl_transducer_type_t transducer;
    public _dsl_container_t* ac;
    public _dsl_container_t* ucl;
    public _dsl_container_t* bc;
    public int acUnit;
    public _dsl_container_t* recd;
    public _dsl_container_t* reug;
    public _dsl_container_t* rhcd;
    public _dsl_container_t* dfl;
    public _dsl_container_t* maxOutput;
    public int isBahd;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_input_signal_t
{
    public int signalType;
    public _dsl_container_t* spectrum;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _dsl_dslmio_t
{
    public _dsl_container_t* targets;
    public _dsl_container_t* insertionGain;
    public _dsl_container_t* compressionThresholdInput;
    public _dsl_container_t* compressionRatio;
}
