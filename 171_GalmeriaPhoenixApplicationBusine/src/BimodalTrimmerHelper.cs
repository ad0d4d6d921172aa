using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Helper class for Bimodal trimmers.
    /// </summary>
    public static class BimodalTrimmerHelper
    {
        /// <summary>
        /// Checks whether the active program has a frequency cutoff active.
        /// </summary>
        /// <param name="sessionId">The ID of the session for which to check the data.</param>
        /// <param name="trimmerManager">The trimmer manager for updating the settings.</param>
        /// <param name="side">The side for which to check whether a current value is not default.</param>
        /// <param name="slot"> Active program slot.</param>
        /// <returns>
        /// <see langword="true"/> if frequency cutoff active trimmer is set to On, <see langword="false"/> otherwise.
        /// </returns>
        public static bool IsFrequencyCutoffActiveOn(
            string sessionId,
            ITrimmerManager trimmerManager,
            StrictSide? side = null,
            ProgramSlot? slot = null)
        {
            // A null side or slot is passed through to the path builder, so the query may cover
            // every side or slot.
            var trimmerPath =
                TrimmerPath.Create(SystemPart.FITTING_RELATED, side, slot, "BiModal",
                    "FrequencyCutoffActive");
            var allTrimmerPaths = trimmerManager.QueryTrimmerPaths(sessionId, trimmerPath);
            // No matching paths means the bimodal unit has no such trimmer, which is treated as
            // cutoff off without fetching any trimmers.
            if (allTrimmerPaths.Length == 0)
            {
                return false;
            }

            var trimmers = trimmerManager.GetTrimmers(sessionId, allTrimmerPaths);
            // Any single matched trimmer set to "On" is enough. The comparison is ordinal and
            // case-sensitive.
            return trimmers.Any(t => t.Value == "On");
        }

        /// <summary>
        /// This method checks if the Bimodal trimmer path contains the Frequency cut off active trimmer.
        /// </summary>
        /// <param name="trimmerPath">Trimmer path.</param>
        /// <param name="side">The side for which to check whether a current value is not default.</param>
        /// <param name="activeProgramSlot"> Active program slot.</param>
        /// <returns>Whether the bimodal trimmerPath contains the Frequency cut off active trimmer or not.</returns>
        public static bool ContainsFrequencyCutoffActiveTrimmer(
            string[] trimmerPath,
            string side,
            string activeProgramSlot)
        {
            // Side and slot are compared as raw strings against the path parts, so callers must
            // pass them in the same text form the paths use.
            return trimmerPath.Any(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "BiModal" &&
                TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "FrequencyCutoffActive");
        }

        /// <summary>
        /// This method opens the confirmation dialog with a modify trimmer function.
        /// </summary>
        /// <param name="confirmationService">The confirmation interface.</param>
        /// <param name="modifyTrimmer">The function to modify the trimmer.</param>
        public static void OpenConfirmation(
            IConfirmationService confirmationService,
            System.Action modifyTrimmer)
        {
            // "Cancel" maps to a no-op so the dialog always has both choices, and only "Continue"
            // applies the change.
            var actions = new System.Collections.Generic.Dictionary<string, System.Action>
            {
                ["Continue"] = modifyTrimmer,
                ["Cancel"] = () => { }
            };

            // The title and message are resource keys, not display text.
            confirmationService.RequestConfirmation(
                actions,
                "String.Bimodal.Confirmation.Title",
                "String.Bimodal.Confirmation.Message",
                true);
        }
        
        /// <summary>
        /// Checks whether the bimodal data within the given session is empty.
        /// </summary>
        /// <param name="sessionId">The ID of the session for which to check the data.</param>
        /// <param name="sessionManager">The session manager for getting the session summary.</param>
        /// <returns>
        /// <see langword="true"/> if the bimodal data within the given session is empty, <see langword="false"/> otherwise.
        /// </returns>
        public static bool IsBimodalDataEmpty(string sessionId, ISessionManager sessionManager)
        {
            return !sessionManager.GetSessionSummary(sessionId).HasBimodalData;
        }

        /// <summary>
        /// Checks whether a trimmer at the given path on the given side has a current value that differs from its default value.
        /// </summary>
        /// <param name="sessionId">The ID of the session for which to check the trimmer value.</param>
        /// <param name="trimmerManager">The trimmer manager for reading the settings.</param>
        /// <param name="trimmerPath">Path to the trimmer.</param>
        /// <param name="currentValue">Current value of the trimmer.</param>
        public static bool IsCurrentValueNotDefault(
            string sessionId,
            ITrimmerManager trimmerManager,
            string trimmerPath,
            string currentValue)
        {
            // Only the first prescribed trimmer returned for the path is compared.
            var prescribedTrimmer = trimmerManager.GetPrescribedTrimmers(sessionId, new[] { trimmerPath }).FirstOrDefault();
            if (prescribedTrimmer == null)
            {
                // With no prescribed value to compare against, the value is reported as default.
                return false;
            }

            // Values are compared as strings, so text that differs but means the same number
            // counts as not default.
            return currentValue != prescribedTrimmer.Value;
        }
    }
}
