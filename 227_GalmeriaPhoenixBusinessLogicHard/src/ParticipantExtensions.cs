namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class ParticipantExtensions
    {
        /// <summary>
        /// Returns null for any value other than Left or Right, so callers must handle the nullable
        /// result.
        /// </summary>
        internal static Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant? ToHalType(
            this Participant participant)
        {
            switch (participant)
            {
                case Participant.Left:
                    return Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant.Left;
                case Participant.Right:
                    return Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.Participant.Right;
                default:
                    break;
            }

            return null;
        }
    }
}
