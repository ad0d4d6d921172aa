/*
 * Represcribes a session for a tuning change and lazily yields, for each requested side, the new
 * Gain unit of each chosen program along with that unit's index in the current session. The
 * exported singleton gets the represcribe and program engines through its constructor. Because the
 * method is an iterator, the represcription runs only once enumeration begins.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    [Export(typeof(ISpeechmappingReprescribe), IsSingleton = true)]
    public class SpeechmappingReprescribe : ISpeechmappingReprescribe
    {
        private IReprescribeEngine represcribeEngine;
        private IProgramEngine programEngine;

        [ImportingConstructor]
        public SpeechmappingReprescribe(IReprescribeEngine represcribeEngine, IProgramEngine programEngine)
        {
            this.represcribeEngine = represcribeEngine;
            this.programEngine = programEngine;
        }

        public IEnumerable<GainUnit> GetReprescribedGainUnits(SessionData sessionData, StrictSide[] sides)
        {
            // With program linking on, all user programs are represcribed and returned; without
            // it, only P2 is.
            ProgramSlot[] prescribedPrograms = programEngine.GetProgramLinking(sessionData) ? ProgramSlots.AllUserPrograms : new[] { ProgramSlot.P2 };
            ReprescriptionResult represcriptionResult = represcribeEngine.Represcribe(sessionData, ReprescriptionCause.TuningChange, sides, prescribedPrograms, new ReprescriptionOptions());
            Sideable<HIProdRegs> prescribedProdRegs = represcriptionResult.ReprescribedSession.HISystemConfiguration.HIProdRegs;
            Sideable<HIProdRegs> currentProdRegs = sessionData.HISystemConfiguration.HIProdRegs;

            foreach (StrictSide side in sides)
            {
                foreach (ProgramProdRegs prodRegs in prescribedProdRegs.Value(side).ProgramUnits)
                {
                    // Skips represcribed programs outside the selected slots, such as every
                    // program but P2 when linking is off.
                    if (Array.IndexOf(prescribedPrograms, prodRegs.ProgramId.ToStandardProgramSlot()) < 0)
                    {
                        continue;
                    }
                    ProdRegsUnit gainUnit = Array.Find(prodRegs.ProgramUnits, unit => unit.Name == "Gain");
                    if (gainUnit != null)
                    {
                        var currentProgram = currentProdRegs.Value(side)[prodRegs.ProgramId];
                        // If the current registers give null for this program, nothing is yielded
                        // for it.
                        if (currentProgram != null)
                        {
                            // The index comes from the current program's units, not the
                            // represcribed ones, so it locates Gain in the current session. If the
                            // current program has no unit named Gain, nothing is yielded.
                            int index = Array.FindIndex(currentProgram.ProgramUnits, unit => unit.Name == "Gain");
                            if (index >= 0)
                            {
                                yield return new GainUnit()
                                {
                                    ProgramId = prodRegs.ProgramId,
                                    Side = side,
                                    Unit = gainUnit.Copy(),
                                    Index = index
                                };
                            }
                        }
                    }

                }
            }
            yield break;
        }
    }
}
