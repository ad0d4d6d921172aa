/*
 * Declares a WCF service contract, generic over the session type, for reading a session's
 * acoustics setup per side or for one side, setting acoustic options, looking up possible and
 * selected options for an instrument configuration, and keeping a per-session acoustics-verified
 * flag.
 */
using System.ServiceModel;
// using Galmeria.Phoenix.HearingAids;

namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

[ServiceContract]
public interface IAcousticsManagerBase<TSession> : IRemappableService
{
    [OperationContract, SkipQueue]
	Sideable<AcousticsSetup> GetAcousticsSetup(TSession session);

	/// <summary>
	/// Both overloads share a C# name, so this one gets its own operation name, since WCF needs
	/// every operation name in a contract to be unique.
	/// </summary>
	[OperationContract(Name = "GetSideAcousticsSetup"), SkipQueue]
	AcousticsSetup GetAcousticsSetup(TSession session, StrictSide side);

	/// <summary>
	/// One-way operations return no reply and no fault, so the caller learns nothing of a failed
	/// set.
	/// </summary>
	[OperationContract(Name = "SetAcousticOptionWithoutReprescription", IsOneWay = true)]
	void SetAcousticOption(TSession session, StrictSide side, AcousticOption newOption);

	[OperationContract(Name = "SetAcousticOptionsWithoutReprescription", IsOneWay = true)]
	void SetAcousticOptions(TSession session, Sideable<AcousticsConfiguration> newAcoustics);

	[OperationContract, SkipQueue]
	AcousticOption[] GetTaggedAcousticOptions(TSession session, StrictSide side, AcousticOptionTag tag = AcousticOptionTag.Selected); // 179 InstrumentSelection reads the session's acoustics without a tag

	[OperationContract, SkipQueue]
	AcousticOption[] GetPossibleAcoustics(HipcConfiguration instrumentKey);

	[OperationContract, SkipQueue]
	AcousticOption[] GetSelectedAcoustics(HipcConfiguration instrumentKey);

	[OperationContract(IsOneWay = true)]
    void SetAcousticsVerified(TSession session, bool verified);

    [OperationContract, SkipQueue]
    bool AreAcousticsVerified(TSession session);

    [OperationContract, SkipQueue]
    HipcConfiguration GetUpdatedInstrumentKey(HipcConfiguration instrumentKey, params AcousticOption[] acousticOptions);
}
