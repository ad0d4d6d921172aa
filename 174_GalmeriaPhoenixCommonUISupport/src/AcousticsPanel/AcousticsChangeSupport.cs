using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Used for detecting changes in the acoustics panel
    /// </summary>
    [Export(typeof(IAcousticsChangeSupport), IsSingleton = true)]
    public class AcousticsChangeSupport : IAcousticsChangeSupport
    {
        /// <summary>
        /// One-directional check: each current option is compared with the first initial option of
        /// the same AcousticType.
        /// </summary>
        public bool AreAcousticsDifferent(IEnumerable<AcousticOption> current, IEnumerable<AcousticOption> initial)
        {
            // Materialize once so the initial sequence is enumerated only once and not again for
            // every current option.
            List<AcousticOption> options = initial.ToList();

            foreach (AcousticOption newOption in current)
            {
                AcousticOption origOption = options.FirstOrDefault(c => c.AcousticType == newOption.AcousticType);
                // An option type that exists only in the current list counts as different. Types
                // that exist only in the initial list are never visited, so a removed option alone
                // does not count.
                if (origOption == null || origOption.Value != newOption.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Callers receive a combination of flags, not a single value.
        /// </summary>
        public AcousticChangeTypes DetermineChangeType(AcousticOption[] options, AcousticOption[] initialOptions)
        {

            // determine what has changed:
            AcousticChangeTypes changeType = AcousticChangeTypes.AcousticsChanged;

            // No difference means the result is ReturnedToInitialValues alone, with
            // AcousticsChanged cleared.
            if (!AreAcousticsDifferent(options, initialOptions))
            {
                // there were changes, but now they are back to the original value
                changeType = AcousticChangeTypes.ReturnedToInitialValues;
            }
            else
            {
                // look at the individual items that changed, to see what we need to do
                // find Hook / Corda

                // get both the original and the new options. These can be NULL if Hook / Corda is not present for an instrument
                var initialHook = initialOptions.FirstOrDefault(c => c.AcousticType == AcousticType.Hook);
                var hook = options.FirstOrDefault(c => c.AcousticType == AcousticType.Hook);
           
                // find out what earpiece was specified
                var initialEarPiece = initialOptions.FirstOrDefault(c => c.AcousticType == AcousticType.EarPiece);
                var earPiece = options.FirstOrDefault(c => c.AcousticType == AcousticType.EarPiece);
                

                // Both must be present: a hook added or removed counts as a plain change, with no
                // hook/corda flag. The null checks keep the casts below from reading Value on a
                // missing option.
                if (AreOptionsDifferent(initialHook, hook) && initialHook != null && hook != null) // AreOptionsDifferent returns false when both options are null
                {
                    // hook changed ... see if changed from HOOK to CORDA
                    if (!InstrumentFeatures.IsCordaHook(initialHook.Value) && // original value was not corda 
                        InstrumentFeatures.IsCordaHook(hook.Value)) // and new value = corda
                    {
                        // The flags are OR-ed onto AcousticsChanged, so the result can carry a
                        // hook flag and earpiece flags together.
                        changeType |= AcousticChangeTypes.HookSwitchedToCorda; 
                    }
                    else // otherwise, see if corda is swapped for a hook:
                        if (InstrumentFeatures.IsCordaHook(initialHook.Value) && // original value was corda 
                        !InstrumentFeatures.IsCordaHook(hook.Value)) // and new value is not
                    {
                        changeType |= AcousticChangeTypes.CordaSwitchedToHook;
                    }
                }

                // now check Earpiece: mould <=> dome 
                if (AreOptionsDifferent(initialEarPiece, earPiece))
                {
                    changeType |= AcousticChangeTypes.EarpieceChanged;
                    // An earpiece added or removed sets only EarpieceChanged. Mould/dome direction
                    // needs both values.
                    if (initialEarPiece != null && earPiece != null)
                    {
                        // Only a move across the dome boundary adds a flag. Dome to another dome,
                        // or non-dome to non-dome, leaves just EarpieceChanged.
                        if (!InstrumentFeatures.IsDome(initialEarPiece.Value)  // original value was not dome
                            && InstrumentFeatures.IsDome(earPiece.Value)) // but new option is: now its dome
                        {
                            changeType |= AcousticChangeTypes.MouldSwitchedToDome;
                        }
                        else if (InstrumentFeatures.IsDome(initialEarPiece.Value)
                            && !InstrumentFeatures.IsDome(earPiece.Value))
                        {
                            changeType |= AcousticChangeTypes.DomeSwitchedToMould;
                        }
                    }
                }
            }
            return changeType;
        }
        // returns true if exactly one option is null, or if both are present and their values differ
        bool AreOptionsDifferent(AcousticOption ao1, AcousticOption ao2)
        {
            if (ao1 == null && ao2 == null)
            {
                return false;
            }
            if (ao1 == null)
            {
                return true;
            }
            if (ao2 == null)
            {
                return true;
            }

            // Only Value is compared. AcousticType is assumed to match.
            return ao1.Value != ao2.Value;
        }
    }
}
