using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
// using Galmeria.Phoenix.BusinessLogic.TrimmerManager.TrimmerUnits;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    ///  Defines helper contract for reading and changing MRA trimmer values
    /// </summary>
    public interface IFrequencyLoweringTrimmerHelper
    {
        /// <summary>
        /// Checks trimmers for instrument capability and returns true if instrument has MRA fitting trimmers
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="trimmerManager">Trimmer manager.</param>
        /// <returns>true if instrument has MRA fitting trimmers, otherwise false</returns>
        bool IsFrequencyLoweringSupported(string sessionId, ITrimmerManager trimmerManager);

        /// <summary>
        /// Gets MRA program slots
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="trimmerManager">Trimmer manager.</param>
        /// <returns>Supported program slots</returns>
        Sideable<ProgramSlot[]> GetFrequencyLoweringProgramSlots(string sessionId, ITrimmerManager trimmerManager);

        /// <summary>
        /// Gets info does the instrument has MRA turned on for selected side or slot
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="trimmerManager">Trimmer manager.</param>
        /// <param name="side">Side for which we are checking the On state.</param>
        /// <param name="slot">Slot for which we are checking the On state.</param>
        /// <returns>True if the MRA is turned on.</returns>
        bool IsFrequencyLoweringOn(string sessionId, ITrimmerManager trimmerManager, StrictSide? side = null, ProgramSlot? slot = null);

        /// <summary>
        /// Gets info does the instrument has MRA enabled for selected side or slot
        /// </summary>
        /// <param name="sessionId">session id</param>
        /// <param name="trimmerManager">Trimmer manager.</param>
        /// <param name="side">Side for which we are checking the Enabled flag.</param>
        /// <param name="slot">Slot for which we are checking the Enabled flag.</param>
        /// <returns>True if MRA is enabled.</returns>
        bool IsFrequencyLoweringEnabled(string sessionId, ITrimmerManager trimmerManager, StrictSide? side = null, ProgramSlot? slot = null);

        /// <summary>
        /// Checks whether the Frequency Lowering Enable Boolean trimmer with the correct side and program slot is part of the trimmerPath.
        /// Does not validate condition.
        /// </summary>
        /// <param name="trimmerPath">Trimmer hierarchy to validate against.</param>
        /// <param name="side">Side to validate.</param>
        /// <param name="activeProgramSlot">Program slot to validate.</param>
        /// <returns>True if the trimmer is supported.</returns>
        bool ContainsFrequencyLoweringEnableTrimmer(string[] trimmerPath, string side, string activeProgramSlot);

        /// <summary>
        /// Checks whether a trimmer with the given trimmer name is in the given trimmer hierarchy with the correct side.
        /// The trimmer name should not be Frequency Lowering Enable.
        /// Does not validate condition.
        /// </summary>
        /// <param name="trimmerPath">Trimmer hierarchy to validate against.</param>
        /// <param name="side">Side to require.</param>
        /// <param name="trimmerName">Name of the trimmer to validate against.</param>
        /// <returns>True when the trimmerPath contains that trimmer with the given side.</returns>
        bool ContainsFrequencyLoweringTrimmer(string[] trimmerPath, string side, string trimmerName);

        /// <summary>
        /// Checks if the given trimmer path contains the binaural frequency lowering enable trimmer.
        /// For the given program slot and an empty side.
        /// </summary>
        /// <param name="trimmerPath">Trimmer path for the trimmer we want to extract info from.</param>
        /// <param name="programSlot">Program slot that is required.</param>
        bool ContainsBinauralFrequencyLoweringTrimmer(string[] trimmerPath, ProgramSlot programSlot);
    }
}
