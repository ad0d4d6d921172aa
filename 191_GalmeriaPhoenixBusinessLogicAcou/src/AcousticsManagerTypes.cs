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
public enum AcousticOptionTag { Selected, Possible, Prescribed , AudiologicalAppropriate}
public enum AcousticType { Hook, Earpiece, Tubing, Vent, Receiver, AttachmentMethod};
