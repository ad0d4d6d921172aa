/*
 * Captures, for each strict side of the session's instrument selection, the auto-phone program
 * assignment and the MT balance trimmer values into a Sideable<AutophoneState>, and writes such a
 * state back into a session. Both methods walk the sides of the session they are given.
 * ApplyPreservedState reads the preserved entry for every side the target session selects, so the
 * preserved state must hold each of those sides. Universal is stored as None on the way in and
 * turned back into Universal on the way out.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Preservers;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Preservers
{
    /// <summary>
    /// Handles backup and transfer of the autophone settings.
    /// </summary>
    [Export(new[] { typeof(IAutophonePreserver) }, IsSingleton = true)]
    public class AutophonePreserver : IAutophonePreserver
    {
        // Both trimmer paths are always read and written with ProgramId.Universal as the program
        // argument.
        private const string AutophoneBaseTrimmerPath = @"SystemPart=HearingInstrument\Unit=AuxDetection\Name=AssignAutoPhoneProgram";
        private const string AutophoneMTBalanceTrimmerPath = @"SystemPart=HearingInstrument\Unit=AuxDetection\Name=AutoPhoneMTBalance";
        private readonly IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper;

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="hearingInstrumentTrimmerHelper">The hearing instrument trimmer helper</param>
        [ImportingConstructor]
        public AutophonePreserver(IHearingInstrumentTrimmerHelper hearingInstrumentTrimmerHelper)
        {
            this.hearingInstrumentTrimmerHelper = hearingInstrumentTrimmerHelper;
        }

        /// <inheritdoc/>
        public Sideable<AutophoneState> PreserveState(SessionData sessionData)
        {
            Sideable<AutophoneState> result = new Sideable<AutophoneState>();

            // Only selected sides get an entry, so the result has no value for an unselected side.
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                // The MT balance value is stored exactly as read, with no parsing.
                var mtBalanceTrimmerValue = this.hearingInstrumentTrimmerHelper.GetTrimmerValue(sessionData, AutophoneMTBalanceTrimmerPath, side, ProgramId.Universal);

                var baseValue = hearingInstrumentTrimmerHelper.GetTrimmerValue(sessionData, AutophoneBaseTrimmerPath, side, ProgramId.Universal);

                // Enum.TryParse also accepts numeric text. It is case-sensitive here. A parsed
                // Universal is recorded as None.
                if(Enum.TryParse(baseValue, out ProgramId id))
                {
                    result.Assign(side, new AutophoneState() { ProgramId = id == ProgramId.Universal ? ProgramId.None : id });
                } else
                {
                    // Text that does not parse leaves ProgramId at its default. MTBalance is still
                    // filled in below.
                    result.Assign(side, new AutophoneState());
                }
                // Value(side) returns the entry assigned just above, so MTBalance is set in both
                // branches.
                result.Value(side).MTBalance = mtBalanceTrimmerValue;

            }

            return result;
        }

        /// <inheritdoc/>
        public void ApplyPreservedState(SessionData sessionData, Sideable<AutophoneState> preservedState)
        {
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                // This reverses the mapping in PreserveState: None is written back as Universal.
                var id = preservedState.Value(side).ProgramId == ProgramId.None ? ProgramId.Universal : preservedState.Value(side).ProgramId;
                // A null ProgramId writes an empty string to the assignment trimmer.
                hearingInstrumentTrimmerHelper.SetValueByTrimmer(sessionData,
                    id?.ToProgramName() ?? string.Empty,
                    AutophoneBaseTrimmerPath, side, ProgramId.Universal);
                // The MT balance is written after the program assignment for the same side.
                hearingInstrumentTrimmerHelper.SetValueByTrimmer(sessionData,
                    preservedState.Value(side).MTBalance,
                    AutophoneMTBalanceTrimmerPath, side, ProgramId.Universal);
            }
        }
    }
}
