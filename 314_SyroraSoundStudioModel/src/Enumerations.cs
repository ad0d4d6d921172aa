using System.ComponentModel;

namespace Syrora.SoundStudio.Model
{
	/// <summary>
	/// Describes the calibration mode for a speaker
	/// </summary>
	public enum SpeakerCalibrationKind
	{
		/// <summary>
		/// Indicates that an automatic calibration was performed
		/// </summary>
		[Description("A")]
		Automatic,

		/// <summary>
		/// Indicates that a calibration was performed manually
		/// </summary>
		[Description("M")]
		Manual,

		/// <summary>
		/// Indicates that a calibration was performed using a Sonometer
		/// </summary>
		[Description("S")]
		Sonometer,

		/// <summary>
		/// Indicates that no calibration was performed
		/// </summary>
		None,

		/// <summary>
		/// Indicates that the speakers were calibrated by their distance to the listener
		/// </summary>
		Distance,

		/// <summary>
		/// Indicates that the speakers were calibrated by their measured volume
		/// </summary>
		Volume
	}

	/// <summary>
	/// Describes the different sound symbols
	/// </summary>
	public enum SoundSymbol
	{
		/// <summary>
		/// Indicates that no symbol has been selected/chosen
		/// </summary>
		None = '\uE901',

		/// <summary>
		/// Indicates that the Custom symbol has been chosen
		/// </summary>
		A0Custom = 0xE900,

		/// <summary>
		/// Indicates that the Default symbol has been chosen
		/// </summary>
		A0Deafult = 0xE901,

		/// <summary>
		/// Indicates that the Delete symbol has been chosen
		/// </summary>
		A0Delete = 0xE902,

		/// <summary>
		/// Indicates that the Mute symbol has been chosen
		/// </summary>
		A0Mute = 0xE903,

		/// <summary>
		/// Indiciates that symbol B01 has been chosen
		/// </summary>
		B01 = 0xE904,

		/// <summary>
		/// Indiciates that symbol B02 has been chosen
		/// </summary>
		B02 = 0xE905,

		/// <summary>
		/// Indiciates that symbol B03 has been chosen
		/// </summary>
		B03 = 0xE906,

		/// <summary>
		/// Indiciates that symbol B04 has been chosen
		/// </summary>
		B04 = 0xE907,

		/// <summary>
		/// Indiciates that symbol B05 has been chosen
		/// </summary>
		B05 = 0xE908,

		/// <summary>
		/// Indiciates that symbol B06 has been chosen
		/// </summary>
		B06 = 0xE909,

		/// <summary>
		/// Indiciates that symbol B07 has been chosen
		/// </summary>
		B07 = 0xE90A,

		/// <summary>
		/// Indiciates that symbol B08 has been chosen
		/// </summary>
		B08 = 0xE90B,

		/// <summary>
		/// Indiciates that symbol B09 has been chosen
		/// </summary>
		B09 = 0xE90C,

		/// <summary>
		/// Indiciates that symbol B10 has been chosen
		/// </summary>
		B10 = 0xE90D,

		/// <summary>
		/// Indiciates that symbol B11 has been chosen
		/// </summary>
		B11 = 0xE90E,

		/// <summary>
		/// Indiciates that symbol B12 has been chosen
		/// </summary>
		B12 = 0xE90F,

		/// <summary>
		/// Indiciates that symbol B13 has been chosen
		/// </summary>
		B13 = 0xE910,

		/// <summary>
		/// Indiciates that symbol B14 has been chosen
		/// </summary>
		B14 = 0xE911,

		/// <summary>
		/// Indiciates that symbol B15 has been chosen
		/// </summary>
		B15 = 0xE912,

		/// <summary>
		/// Indiciates that symbol B16 has been chosen
		/// </summary>
		B16 = 0xE913,

		/// <summary>
		/// Indiciates that symbol B17 has been chosen
		/// </summary>
		B17 = 0xE914,

		/// <summary>
		/// Indiciates that symbol B18 has been chosen
		/// </summary>
		B18 = 0xE915,

		/// <summary>
		/// Indiciates that symbol S01 has been chosen
		/// </summary>
		S01 = 0xE916,

		/// <summary>
		/// Indiciates that symbol S02 has been chosen
		/// </summary>
		S02 = 0xE917,

		/// <summary>
		/// Indiciates that symbol S03 has been chosen
		/// </summary>
		S03 = 0xE918,

		/// <summary>
		/// Indiciates that symbol S04 has been chosen
		/// </summary>
		S04 = 0xE919,

		/// <summary>
		/// Indiciates that symbol S05 has been chosen
		/// </summary>
		S05 = 0xE91A,

		/// <summary>
		/// Indiciates that symbol S06 has been chosen
		/// </summary>
		S06 = 0xE91B,

		/// <summary>
		/// Indiciates that symbol S07 has been chosen
		/// </summary>
		S07 = 0xE91C,

		/// <summary>
		/// Indiciates that symbol S08 has been chosen
		/// </summary>
		S08 = 0xE91D,

		/// <summary>
		/// Indiciates that symbol S09 has been chosen
		/// </summary>
		S09 = 0xE91E,

		/// <summary>
		/// Indiciates that symbol S10 has been chosen
		/// </summary>
		S10 = 0xE91F,

		/// <summary>
		/// Indiciates that symbol S11 has been chosen
		/// </summary>
		S11 = 0xE920,

		/// <summary>
		/// Indiciates that symbol S12 has been chosen
		/// </summary>
		S12 = 0xE921,

		/// <summary>
		/// Indiciates that symbol S13 has been chosen
		/// </summary>
		S13 = 0xE922,

		/// <summary>
		/// Indiciates that symbol S14 has been chosen
		/// </summary>
		S14 = 0xE923,

		/// <summary>
		/// Indiciates that symbol S15 has been chosen
		/// </summary>
		S15 = 0xE924,

		/// <summary>
		/// Indiciates that symbol S16 has been chosen
		/// </summary>
		S16 = 0xE925,

		/// <summary>
		/// Indiciates that symbol S17 has been chosen
		/// </summary>
		S17 = 0xE926,

		/// <summary>
		/// Indiciates that symbol S18 has been chosen
		/// </summary>
		S18 = 0xE927,

		/// <summary>
		/// Indiciates that symbol S19 has been chosen
		/// </summary>
		S19 = 0xE928,

		/// <summary>
		/// Indiciates that symbol S20 has been chosen
		/// </summary>
		S20 = 0xE929,

		/// <summary>
		/// Indiciates that symbol S21 has been chosen
		/// </summary>
		S21 = 0xE92A,

		/// <summary>
		/// Indiciates that symbol S22 has been chosen
		/// </summary>
		S22 = 0xE92B,

		/// <summary>
		/// Indiciates that symbol S23 has been chosen
		/// </summary>
		S23 = 0xE92C,

		/// <summary>
		/// Indiciates that symbol S24 has been chosen
		/// </summary>
		S24 = 0xE92D,

		/// <summary>
		/// Indiciates that symbol S25 has been chosen
		/// </summary>
		S25 = 0xE92E,

		/// <summary>
		/// Indiciates that symbol S26 has been chosen
		/// </summary>
		S26 = 0xE92F,

		/// <summary>
		/// Indiciates that symbol S27 has been chosen
		/// </summary>
		S27 = 0xE930,

		/// <summary>
		/// Indiciates that symbol S28 has been chosen
		/// </summary>
		S28 = 0xE931,

		/// <summary>
		/// Indiciates that symbol S29 has been chosen
		/// </summary>
		S29 = 0xE932,

		/// <summary>
		/// Indiciates that symbol S30 has been chosen
		/// </summary>
		S30 = 0xE933,

		/// <summary>
		/// Indiciates that symbol S31 has been chosen
		/// </summary>
		S31 = 0xE934,

		/// <summary>
		/// Indiciates that symbol S32 has been chosen
		/// </summary>
		S32 = 0xE935,

		/// <summary>
		/// Indiciates that symbol S33 has been chosen
		/// </summary>
		S33 = 0xE936,

		/// <summary>
		/// Indiciates that symbol S34 has been chosen
		/// </summary>
		S34 = 0xE937,

		/// <summary>
		/// Indiciates that symbol S35 has been chosen
		/// </summary>
		S35 = 0xE938,

		/// <summary>
		/// Indiciates that symbol S36 has been chosen
		/// </summary>
		S36 = 0xE939,

		/// <summary>
		/// Indiciates that symbol S37 has been chosen
		/// </summary>
		S37 = 0xE93A,

		/// <summary>
		/// Indiciates that symbol S38 has been chosen
		/// </summary>
		S38 = 0xE93B,

		/// <summary>
		/// Indiciates that symbol S39 has been chosen
		/// </summary>
		S39 = 0xE93C,

		/// <summary>
		/// Indiciates that symbol S40 has been chosen
		/// </summary>
		S40 = 0xE93D,

		/// <summary>
		/// Indiciates that symbol S41 has been chosen
		/// </summary>
		S41 = 0xE93E,

		/// <summary>
		/// Indiciates that symbol S42 has been chosen
		/// </summary>
		S42 = 0xE93F,

		/// <summary>
		/// Indiciates that symbol S43 has been chosen
		/// </summary>
		S43 = 0xE940,

		/// <summary>
		/// Indiciates that symbol S44 has been chosen
		/// </summary>
		S44 = 0xE941,

		/// <summary>
		/// Indiciates that symbol S45 has been chosen
		/// </summary>
		S45 = 0xE942,

		/// <summary>
		/// Indiciates that symbol V01 has been chosen
		/// </summary>
		V01 = 0xE943,

		/// <summary>
		/// Indiciates that symbol V03 has been chosen
		/// </summary>
		V03 = 0xE944,

		/// <summary>
		/// Indiciates that symbol V05 has been chosen
		/// </summary>
		V05 = 0xE945,

		/// <summary>
		/// Indiciates that symbol V07 has been chosen
		/// </summary>
		V07 = 0xE946,

		/// <summary>
		/// Indiciates that symbol V09 has been chosen
		/// </summary>
		V09 = 0xE947,

		/// <summary>
		/// Indiciates that symbol V13 has been chosen
		/// </summary>
		V13 = 0xE948,

		/// <summary>
		/// Indiciates that symbol V14 has been chosen
		/// </summary>
		V14 = 0xE949,

		/// <summary>
		/// Indiciates that symbol V15 has been chosen
		/// </summary>
		V15 = 0xE94A,

		/// <summary>
		/// Indiciates that symbol V17 has been chosen
		/// </summary>
		V17 = 0xE94B,

		/// <summary>
		/// Indiciates that symbol V18 has been chosen
		/// </summary>
		V18 = 0xE94C,

		/// <summary>
		/// Indiciates that symbol V19 has been chosen
		/// </summary>
		V19 = 0xE94D,

		/// <summary>
		/// Indiciates that symbol V20 has been chosen
		/// </summary>
		V20 = 0xE94E,

		/// <summary>
		/// Indiciates that symbol V21 has been chosen
		/// </summary>
		V21 = 0xE94F,

		/// <summary>
		/// Indiciates that symbol V22 has been chosen
		/// </summary>
		V22 = 0xE950,

		/// <summary>
		/// Indiciates that symbol V24 has been chosen
		/// </summary>
		V24 = 0xE951,

		/// <summary>
		/// Indiciates that symbol V25 has been chosen
		/// </summary>
		V25 = 0xE952,

		/// <summary>
		/// Indiciates that symbol V26 has been chosen
		/// </summary>
		V26 = 0xE953,

		/// <summary>
		/// Indiciates that symbol V27 has been chosen
		/// </summary>
		V27 = 0xE954
	}

	/// <summary>
	/// Describes the different kinds of tag classes
	/// </summary>
	public enum TagClass
	{
		/// <summary>
		/// Indicates that it is a regular tag which should appear in the <see cref="TagEditor"/>
		/// </summary>
		Regular,

		/// <summary>
		/// Indicates that it is a feature tag which should not appera in the <see cref="TagEditor"/>
		/// </summary>
		Feature
	}
}
