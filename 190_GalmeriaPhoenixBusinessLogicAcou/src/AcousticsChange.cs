/*
 * Carries an acoustics change as five Sideable-wrapped properties: a changed flag, the setup, and
 * AcousticOption arrays for the current acoustics and the current and new possible options.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager
{
    internal class AcousticsChange
    {
        public Sideable<bool> AcousticsHaveChanged { get; set; }
        public Sideable<AcousticsSetup> AcousticsSetup { get; set; }
        public Sideable<AcousticOption[]> CurrentPossibleAcousticOptions { get; set; }
        public Sideable<AcousticOption[]> CurrentAcoustics { get; set; }
        public Sideable<AcousticOption[]> NewPossibleAcousticOptions { get; set; }
    }
}
