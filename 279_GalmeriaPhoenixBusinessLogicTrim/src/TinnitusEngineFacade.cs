/*
 * Forwards per-side, per-program queries to the tinnitus engine. Every call passes the same
 * session data, built from the client data, instrument selection and system prodregs given at
 * construction. Each method is a single engine call, with a fixed flag added where the engine
 * takes one.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <inheritdoc cref="ITinnitusEngine" />
    internal class TinnitusEngineFacade
    {
        private readonly ITinnitusEngine tinnitusEngine;
        private readonly Lazy<SessionData> sessionData;

        public TinnitusEngineFacade(ITinnitusEngine tinnitusEngine, ClientData clientData, Sideable<InstrumentSelectionData> instruments, SystemProdRegs prodRegs)
        {
            this.tinnitusEngine = tinnitusEngine;
            // Lazy builds the session object on the first engine call and reuses that one instance
            // for every later call.
            this.sessionData = new Lazy<SessionData>(() => new SessionData
            {
                ClientData = clientData,
                HISystemConfiguration = prodRegs,
                InstrumentSelection = instruments
            });
        }

        public bool LegalizeShapingLevel(double[] shapingLevel, double[] originalShapingLevel, StrictSide side,
            ProgramSlot program, int lowBand, int highBand)
        {
            // The final false goes to the engine unchanged on every call.
            return tinnitusEngine.LegalizeShapingLevel(sessionData.Value, shapingLevel, originalShapingLevel, side, program, lowBand, highBand, false);
        }

        public double GetMaxWearingTime(StrictSide side, ProgramSlot program)
        {
            return tinnitusEngine.GetMaxWearingTime(sessionData.Value, side, program, false);
        }

        public double GetMaxWearingTimeMaxVC(StrictSide side, ProgramSlot program)
        {
            // Differs from GetMaxWearingTime only in passing true instead of false as the final
            // engine argument.
            return tinnitusEngine.GetMaxWearingTime(sessionData.Value, side, program, true);
        }

        public double GetAWeightedOverallLevelInFreeField(StrictSide side, ProgramSlot program)
        {
            return tinnitusEngine.GetAWeightedOverallLevelFreeField(sessionData.Value, side, program, false);
        }

        public double[] GetShapingLevelInSituOutput(StrictSide side, ProgramSlot program)
        {
            return tinnitusEngine.GetShapingLevelInSituOutput(sessionData.Value, side, program);
        }

        public double GetValidatedUpperVCLimit(StrictSide side, ProgramSlot program)
        {
            return tinnitusEngine.GetValidatedUpperVCLimit(sessionData.Value, side, program);
        }

        public double GetLowestOverallLevel(StrictSide side, ProgramSlot program)
        {
            return tinnitusEngine.GetLowestOverallLevel(sessionData.Value, side, program);
        }
    }
}
