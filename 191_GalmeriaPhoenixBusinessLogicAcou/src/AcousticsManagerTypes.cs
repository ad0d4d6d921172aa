using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

/// <summary>
/// Data contract: only members marked DataMember cross the service boundary; others are dropped on
/// serialization.
/// </summary>
[DataContract]
public class AcousticsConfiguration
{
	[DataMember]
	public AcousticOption[] Acoustics { get; set; }
}


[DataContract]
public class AcousticsSetup
{
	[DataMember]
	public AcousticsConfiguration Acoustics { get; set; }

	[DataMember]
	public AcousticsConfiguration PrescribedAcoustics { get; set; }

	[DataMember]
	public AcousticOption[] AcousticOptions { get; set; }

	[DataMember]
	public AcousticOption[] PossibleAcousticOptions { get; set; }
}

/// <summary>
/// Not a data contract type; passed as a parameter, it serializes by member name, so renaming a
/// member breaks clients.
/// </summary>
public enum AcousticOptionTag { Selected, Possible, Prescribed , AudiologicalAppropriate,
    // Names callers use
    None,
    // 179 ClientReportData asks for the session's attachment method by it and takes the single option of type
    // AttachmentMethod (one option per type: the selected acoustics; 190 throws on a tag it does not know)
    AttachmentMethod = Selected,
    // 174 HIInfoViewModel: the options the panel compares with the setup's acoustics (Normal, as Selected) and the recommended
    // vent it shows as the prescribed markers (RecommendedVent, as Prescribed)
    Normal = Selected,
    RecommendedVent = Prescribed,
    // 179 AcousticsViewModel compares the Original-tagged options with the setup's acoustics it keeps (as Normal); 179
    // InstrumentImageManager pictures a side with its DetailData-tagged (its selected) acoustics
    Original = Selected,
    DetailData = Selected,
    // 179 SaveSettingsModule writes the session's (selected) acoustics into the saved information
    SaveSession = Selected,
    // 179 StatusIndicatorWithInstrumentInfoViewModel shows the side's receiver, dome and vent in the status bar by it (its
    // selected acoustics, as InstrumentImageManager's DetailData)
    Standard = Selected,
    // 179 UserInstructionReportInstrumentImagesViewModel fits the report picture's hotspots to the side's acoustics by it (the picture
    // itself is drawn from the selected acoustics: InstrumentImageManager's DetailData)
    All = Selected,
}
public enum AcousticType { Hook, Earpiece, Tubing, Vent, Receiver, AttachmentMethod,
    // Names callers use
    FittingLevel = Receiver,
    BTE = AttachmentMethod + 1,
    // Names 174's usage logging reads the session's acoustics by
    FrequencyLowering = BTE + 2, NoiseReduction, TympanicMembraneType, Tinnitus, TemporalDynamics,
    // Name the report printout filters the acoustic options by (174 PrintableAcousticsProvider)
    Setting,
    // 174 AcousticsChangeSupport's name for the earpiece ("find out what earpiece was specified")
    EarPiece = Earpiece,
    // Names of their own 174's acoustics panel reads: the acoustics functions it lets the user change (AcousticsFunctionsSideData),
    // the acoustic parts chain coupler/tubing/filter/vent/dam gain and the output limiter (HIInfoViewModel), the side keys of the
    // instrument pictures (InstrumentImageProviderBase)
    L1Cut = Setting + 1, NormalFull, SpeechCue, CrestFactor, MaxPowerOutput, AgcIO, HighCompressionLimitIO, GainDifferencing,
    OutputLimiter, AcousticCoupler, Filter, DamGain, Left, Right, Both,
    // 179's acoustics tool, instrument pictures and transfer preview: the choices the tool offers (AcousticsFunctionsSideData:
    // device, wind guard, id tag, collection vents), the receiver/tip/wire of a wireless-connection picture and its user-instruction key
    // (InstrumentImageManager/Provider), the preview's mic mode/noise reduction/sound overview (AcousticsPreviewHelper builds resource
    // keys from these names)
    Device, WindGuard, IdTag, CollectionVent, CollectionVentCustomStyle, PredefinedReceiver, Tip, Wire, UserInstruction,
    Micmode, Noisereduction, SoundOverview,
    // 179 SaveSettingsModule: the receivers of the first and second program it writes to the saved session's information
    Program1Receiver, Program2Receiver,
    // 179 TransferSettingsStep2ViewModel: the fitting level acoustic (values "HIPC.FittingLevel.x")
    HearingInstrumentPlatformFittingLevel = FittingLevel,
};

/// <summary>
/// An acoustic option (hook, earpiece, tubing, vent, receiver or attachment method) as the acoustics manager hands
/// it out: the type and the instrument configuration value (written from 190's callers).
/// </summary>
[DataContract]
public class AcousticOption : IEquatable<AcousticOption>
{
	[DataMember]
	public AcousticType AcousticType { get; set; }

	[DataMember]
	public string Value { get; set; }

	// Options are compared by type and value (the manager's Distinct, Contains and == rely on it), as the
	// business-logic AcousticOption of 202 does.
	public bool Equals(AcousticOption other) => other is not null && AcousticType == other.AcousticType && string.Equals(Value, other.Value);

	public override bool Equals(object obj) => obj is AcousticOption other && obj.GetType() == GetType() && Equals(other);

	public override int GetHashCode() => ((int)AcousticType * 397) ^ (Value != null ? Value.GetHashCode() : 0);

	public static bool operator ==(AcousticOption left, AcousticOption right) => object.Equals(left, right);

	public static bool operator !=(AcousticOption left, AcousticOption right) => !object.Equals(left, right);

	// A new option of the given type and value for a custom-made instrument (written from 174 PrintableAcousticsProvider,
	// which copies each printable option of a custom instrument into one).
	public static AcousticOption CreateCustomAcousticOption(AcousticType acousticType, string value) => new AcousticOption { AcousticType = acousticType, Value = value };
}
