/*
 * One link in a chain of trimmer conflict resolvers: it removes the known DAIFM trimmers from each
 * side's conflict list, sets each one found in the Left list to the value a fresh initial-fit
 * prescription gives, and hands the remaining conflicts with the same resolution side to the next
 * resolver if there is one. Matrix trimmer conflicts are not examined and go straight to the next
 * resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers
{
    public class DAIConflictResolver : ITrimmerConflictResolver
    {
        private readonly string DaiFmUnit = "DAIFM";
        /// <summary>
        /// Only these trimmer names, and only in unit DAIFM, are handled by this resolver.
        /// </summary>
        private readonly string[] knownTrimmers = { "DAIProgramChange", "DAIStartupProgram" };
        public ILogging Logging { get; }
        public ITrimmerEngine TrimmerEngine { get; }
        public IPrescriptionEngine PrescriptionEngine { get; }
        public ITrimmerConflictResolver NextResolver { get; }

        public DAIConflictResolver(ITrimmerEngine trimmerEngine, IPrescriptionEngine prescriptionEngine, ITrimmerConflictResolver nextResolver, ILogging logging)
        {
            NextResolver = nextResolver;
            TrimmerEngine = trimmerEngine;
            PrescriptionEngine = prescriptionEngine;
            Logging = logging;
        }

        public void ResolveConflict(SessionData sessionData, Sideable<Trimmer[]> conflicts, StrictSide? resolutionSide)
        {
            // Both sides must be present with equal counts; otherwise the mismatch is logged and
            // the chain stops here, so later resolvers receive nothing.
            if (!conflicts.HasBoth() || conflicts.Left.Length != conflicts.Right.Length)
            {
                Logging.Warn("Left and right conflict collection is out of sync!");
                return;
            }

            // Empty lists also end the chain without calling the next resolver.
            if (conflicts.Left.Length == 0)
            {
                return;
            }

            // Working copies, so the loop can enumerate the unchanged arrays while matches are
            // removed from these lists.
            var processableConflicts = new Sideable<List<Trimmer>>
            {
                Left = new List<Trimmer>(conflicts.Left),
                Right = new List<Trimmer>(conflicts.Right)
            };

            foreach (var side in conflicts.StrictSides())
            {
                foreach (var t in conflicts.Value(side))
                {
                    var unitName = t.Locator.Unit;
                    var trimmerName = t.Locator.Name;

                    if (unitName == DaiFmUnit && knownTrimmers.Contains(trimmerName))
                    {
                        processableConflicts.Value(side).Remove(t);

                        // The prescribed value is applied only for matches in the Left list;
                        // matches in the Right list are just removed, so each Left match leads to
                        // one Execute call.
                        if (side == StrictSide.Left)
                        {
                            // First() throws if the engine returns no trimmer for the locator.
                            var prescribedTrimmer = GetPrescribedTrimmers(sessionData,new[] {t.Locator}).First();
                            var action = new TrimmerAction { Locator = prescribedTrimmer.Locator, Value = prescribedTrimmer.Value };
                            var trimmerParameter = new TrimmerParameter(sessionData);
                            TrimmerEngine.Execute(trimmerParameter, new[] { action });
                        }
                    }
                }
            }
            // The resolution side is passed on unchanged; without a next resolver the remaining
            // conflicts are dropped.
            NextResolver?.ResolveConflict(sessionData, new Sideable<Trimmer[]>() { Left = processableConflicts.Left.ToArray(), Right = processableConflicts.Right.ToArray() }, resolutionSide);
        }

        public Trimmer[] GetPrescribedTrimmers(SessionData sessionData, TrimmerLocator[] locators)
        {
            var trimmerParameter = new TrimmerParameter(sessionData);
            // Replaces the parameter's configuration with a fresh InitialFit prescription built
            // from the patient, instrument selection and preferences, so the trimmers read back
            // carry prescribed values rather than the session's current ones; a missing ClientData
            // passes a null patient to the converter.
            trimmerParameter.HISystemConfiguration = PrescriptionEngine.PrescribeProdRegs(DataConverters.ToClinicalPatientData(trimmerParameter.ClientData?.ClinicalPatient), sessionData.InstrumentSelection, sessionData.HcpPreferences, AdaptationStep.InitialFit);
            return TrimmerEngine.GetTrimmers(trimmerParameter, locators);
        }

        public void ResolveConflict(SessionData sessionData, Sideable<MatrixTrimmer[]> conflicts, StrictSide? resolutionSide)
        {
            NextResolver?.ResolveConflict(sessionData, conflicts, resolutionSide);
        }
    }
}
