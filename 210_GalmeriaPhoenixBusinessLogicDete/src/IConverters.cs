/*
 * Maps instruments detected by the hardware layer into business logic types: FusionJump3 to
 * legacy, partial to incomplete and full to complete Phoenix instruments, and fills missing
 * acoustical properties of a HipcConfiguration.
 */
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

public interface IConverters
{
    LegacyInstrument ConvertToBusinessLogicRepresentationOfFusionJump3Instrument(DetectedFusionJump3Instrument instrumentBase);

    PhoenixIncompleteInstrument ConvertToBusinessLogicRepresentationOfPartialInstrument(
        DetectedPartialInstrument instrumentBase);

    PhoenixCompleteInstrument ConvertToBusinessLogicRepresentationOfPhoenixInstrument(DetectedInstrument instrumentFromHal);

    void ResolveMissingAcousticalProperties(HipcConfiguration hipcConfiguration);
}
