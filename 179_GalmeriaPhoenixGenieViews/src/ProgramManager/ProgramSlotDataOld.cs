/*
 * Pairs left and right ProgramSlotSideData views for one program slot index, handing each side the
 * same two-sided slot configuration and the subset of programs that side may run. The current
 * configuration supplies each side's program at this index, its slot limit and whether program
 * change is allowed; selection changes from either side go to the shared onSelectionChanged
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.Business;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    public class ProgramSlotDataOld : NotifyPropertyChanged
    {
        public ProgramSlotDataOld(
            int index,
            Sideable<InstrumentPrograms> currentConfiguration,
            IList<ProgramConfig> availablePrograms,
            Action<ProgramChangeData> onSelectionChanged,
            Lazy<ISortingService> sortingService,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Sideable<bool> programChangeEnabled)
        {
            // Each side's program at this index, or null when that side has fewer programs; e.g. a
            // side with two programs gives null for index 2. Both sides receive this same
            // Sideable, so each can compare itself with the other side when matching shared-side
            // programs.
            var slotConfig = new Sideable<SlotConfiguration>
            {
                Left = currentConfiguration.Left.Programs.Length > index
                    ? currentConfiguration.Left.Programs[index]
                    : null,
                Right = currentConfiguration.Right.Programs.Length > index
                    ? currentConfiguration.Right.Programs[index]
                    : null
            };

            Left = new ProgramSlotSideData(
                index,
                StrictSide.Left,
                GetAvailablePrograms(
                    index,
                    currentConfiguration,
                    availablePrograms,
                    StrictSide.Left),
                onSelectionChanged,
                slotConfig,
                sortingService,
                programInfoProvider,
                currentConfiguration.Left.MaxSlotCount,
                programChangeEnabled.Left);

            Right = new ProgramSlotSideData(
                index,
                StrictSide.Right,
                GetAvailablePrograms(
                    index,
                    currentConfiguration,
                    availablePrograms,
                    StrictSide.Right),
                onSelectionChanged,
                slotConfig,
                sortingService,
                programInfoProvider,
                currentConfiguration.Right.MaxSlotCount,
                programChangeEnabled.Right);

            // True when either side's program count is at least the index, so with index 0 it is
            // always true.
            IsEnabled =
                currentConfiguration.Left.Programs.Length >= index ||
                currentConfiguration.Right.Programs.Length >= index;
        }

        public ProgramSlotSideData Left { get; private set; }

        public ProgramSlotSideData Right { get; private set; }

        public IUICommand ChangeCurrentProgramCommand { get; set; }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Returns nothing when the side's MaxSlotCount does not exceed the index, e.g.
        /// MaxSlotCount 2 and index 2; otherwise only programs whose non-null PossibleSides include
        /// this side. The result is a lazy query over availablePrograms.
        /// </summary>
        private static IEnumerable<ProgramConfig> GetAvailablePrograms(int index,
            Sideable<InstrumentPrograms> currentConfiguration,
            IEnumerable<ProgramConfig> availablePrograms,
            StrictSide side)
        {
            if (currentConfiguration.Value(side).MaxSlotCount > index)
            {
                return availablePrograms.Where(program =>
                    program.PossibleSides != null && program.PossibleSides.Contains(side));
            }
            else
            {
                return Array.Empty<ProgramConfig>();
            }
        }
    }
}
