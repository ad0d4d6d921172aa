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
    // Names callers use (h8c)
    None,
}
public enum AcousticType { Hook, Earpiece, Tubing, Vent, Receiver, AttachmentMethod,
    // Names callers use (h8c)
    FittingLevel = Receiver,
    BTE = AttachmentMethod + 1,
    // Name the orchestrator uses (h10c)
    ReceiverPhysicalCouplingType,
    // Names 174's usage logging reads the session's acoustics by (h12n)
    FrequencyLowering, NoiseReduction, TympanicMembraneType, Tinnitus, TemporalDynamics,
};

/// <summary>
/// An acoustic option (hook, earpiece, tubing, vent, receiver or attachment method) as the acoustics manager hands
/// it out: the type and the instrument configuration value (h8c: written from 190's callers).
/// </summary>
[DataContract]
public class AcousticOption : IEquatable<AcousticOption>
{
	[DataMember]
	public AcousticType AcousticType { get; set; }

	[DataMember]
	public string Value { get; set; }

	// Options are compared by type and value (the manager's Distinct, Contains and == rely on it), as the
	// business-logic AcousticOption of 202 does (h8d).
	public bool Equals(AcousticOption other) => other is not null && AcousticType == other.AcousticType && string.Equals(Value, other.Value);

	public override bool Equals(object obj) => obj is AcousticOption other && obj.GetType() == GetType() && Equals(other);

	public override int GetHashCode() => ((int)AcousticType * 397) ^ (Value != null ? Value.GetHashCode() : 0);

	public static bool operator ==(AcousticOption left, AcousticOption right) => object.Equals(left, right);

	public static bool operator !=(AcousticOption left, AcousticOption right) => !object.Equals(left, right);
}
