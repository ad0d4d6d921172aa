/*
 * Gathers what a selection changed in a session, as flags and lists of affected sides.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public class SessionChanges
    {
        public bool ProgramChanged { get; set; }
        public bool SingleSidedDeafnessChanged { get; set; }
        public bool AutoFitDataRemoved { get; set; }
        public StrictSide[] InSituAudiogramRemoved { get; set; }
        public bool SessionModified { get; set; }

        /// <summary>
        /// Get-only and created with the object, so it is never null; callers set its per-side
        /// values in place.
        /// </summary>
        public Sideable<bool> SelectionChanged { get; } = new Sideable<bool>();

        public StrictSide[] SidesToDisconnect { get; set; }
    }
}
