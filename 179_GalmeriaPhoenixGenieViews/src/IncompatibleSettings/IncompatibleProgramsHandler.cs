/*
 * Handles the program-customisation incompatibility by listing each instrument's configured
 * programs per side and resolving with a single program decision. IncompatibleSettings reads the
 * current program configuration once and builds one item per program slot for each side, with
 * labels resolved lazily through the program info provider. ResolveConflict needs no stored state:
 * it returns a Program-type decision for whichever side was chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Syrora.AudiologyService; // BinauralSettingsType (as 174's connect-flow files name it)

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    /// <summary>
    /// A new handler instance is created for each import, since it is not a singleton.
    /// </summary>
    [Export(typeof(IIncompatibleSettingsHandler), IsSingleton = false)]
    public class IncompatibleProgramsHandler : IIncompatibleSettingsHandler
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        [ImportingConstructor]
        public IncompatibleProgramsHandler(Lazy<IProgramManager> programManager, Lazy<IProgramInfoProvider> programInfoProvider)
        {
            this.programManager = programManager;
            this.programInfoProvider = programInfoProvider;
        }

        /// <summary>
        /// The factory matches on this value to select this handler.
        /// </summary>
        public Incompatibility Mode => Incompatibility.CustomizeProgram;

        public Sideable<UIDataItem[]> IncompatibleSettings(string sessionId)
        {
            var programs = programManager.Value.GetCurrentConfiguration(sessionId);
            return new Sideable<UIDataItem[]>
            {
                Left = GetProgramDataItems(programs.Left),
                Right = GetProgramDataItems(programs.Right)
            };
        }

        public BinauralConflictDecision[] ResolveConflict(string sessionId, StrictSide chosenSide)
        {
            // Always exactly one decision, with no per-program detail; the chosen side's programs
            // win as a whole.
            return new BinauralConflictDecision[]
            {
                new BinauralConflictDecision
                {
                    Conflict = BinauralSettingsType.Program,
                    Side = chosenSide
                }
            };
        }

        private UIDataItem[] GetProgramDataItems(InstrumentPrograms input)
        {
            // A missing side or an empty program list gives an empty item array instead of
            // throwing.
            if (input?.Programs == null || input.Programs.Length == 0)
            {
                return Array.Empty<UIDataItem>();
            }

            var retVal = new List<UIDataItem>();
            for (var index = 0; index < input.Programs.Length; index++)
            {
                var item = new UIDataItem();
                var programSlotConfiguration = input.Programs[index];
                // Copied so each label delegate keeps its own index; the for-loop variable is
                // shared across iterations and would read as Programs.Length when the delegates
                // run later.
                var programIndex = index;
                item.SetResourceLabelDelegate(() => GetProgramLabel(programIndex, programSlotConfiguration));
                retVal.Add(item);
            }

            return retVal.ToArray();
        }

        private string GetProgramLabel(int index, SlotConfiguration slotConfiguration)
        {
            // Array position maps back to a program slot, so item order has to match the
            // configured slot order.
            var programSlot = ProgramManagerHelper.ToProgramSlot(index);
            return programInfoProvider.Value.GetProgramDisplayString(programSlot, slotConfiguration.ProgramValue, slotConfiguration.RationaleValue);
        }
    }
}
