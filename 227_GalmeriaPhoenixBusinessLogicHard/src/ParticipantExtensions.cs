namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class ParticipantExtensions
    {
        /// <summary>
        /// Returns null for any value other than Hcp or EndUser, so callers must handle the nullable
        /// result.
        /// </summary>
        internal static Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant? ToHalType(
            this Participant participant)
        {
            switch (participant)
            {
                case Participant.Hcp:
                    return Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant.Hcp;
                case Participant.EndUser:
                    return Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant.EndUser;
                default:
                    break;
            }

            return null;
        }
    }
}
