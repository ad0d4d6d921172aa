/*
 * Builds the incompatible-settings view for the left and right hearing instruments and produces
 * the side-chosen conflict decisions for trimmer and matrix-trimmer conflicts. Incompatible
 * trimmer sets are fetched once from the trimmer manager and then reused by both
 * IncompatibleSettings and ResolveConflict. Subclasses pick which trimmers apply through
 * FilterTrimmers and FilterMatrixTrimmers. For each side the items are a "GeneralSettings" group
 * for trimmers whose path has no program slot, followed by one group per program slot ClassA to
 * ClassD. Labels are resolved lazily through delegates, so string lookups happen only when a label
 * is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Syrora.AudiologyService; // BinauralSettingsType (as 174's connect-flow files name it)

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    public abstract class IncompatibleProgramSettingsBase : IIncompatibleSettingsHandler, ICanHandleTrimmerConflict
    {
        /// <summary>
        /// Lazy dependencies are resolved on first use, so building this object does not create the
        /// managers.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        /// <summary>
        /// Cached after the first fetch and never cleared, so later calls on the same instance
        /// reuse it whatever sessionId they pass.
        /// </summary>
        private Sideable<Trimmer[]> incompatibleTrimmers;
        private Sideable<MatrixTrimmer[]> incompatibleMatrixTrimmers;

        private const string ValueFormat = "String.IncompatibleSettings.ProgramIndependentSettings.Format(Setting.Value)";
        private const string TrimmerPrefix = "String.IncompatibleSettings.";
        private const string ValuePrefix = "String.IncompatibleSettings.Value.";

        public abstract Incompatibility Mode { get; }
        public abstract Incompatibility Incompatibility { get; }

        /// <summary>
        /// Returns the subset of trimmers this handler deals with; a null or empty result makes
        /// CanResolveConflict false and produces no items.
        /// </summary>
        protected abstract Trimmer[] FilterTrimmers(Trimmer[] trimmers);

        protected abstract MatrixTrimmer[] FilterMatrixTrimmers(MatrixTrimmer[] trimmers);

        protected Lazy<IPhoenixStringResolver> PhoenixStringResolver { get; }

        protected IncompatibleProgramSettingsBase(Lazy<ITrimmerManager> trimmerManager, Lazy<IProgramManager> programManager, Lazy<ISortingService> sortingService, Lazy<IPhoenixStringResolver> phoenixStringResolver, Lazy<IProgramInfoProvider> programInfoProvider)
        {
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.sortingService = sortingService;
            this.PhoenixStringResolver = phoenixStringResolver;
            this.programInfoProvider = programInfoProvider;
        }

        public Sideable<UIDataItem[]> IncompatibleSettings(string sessionId)
        {
            var items = new Sideable<UIDataItem[]>();
            // The ??= means the trimmer manager is queried only on the first call; ResolveConflict
            // fills the same fields.
            incompatibleTrimmers ??= trimmerManager.Value.GetIncompatibleTrimmers(sessionId);
            incompatibleMatrixTrimmers ??= trimmerManager.Value.GetIncompatibleMatrixTrimmers(sessionId);
            items.Left = CreateSideItems(sessionId, incompatibleTrimmers.Left, incompatibleMatrixTrimmers.Left, StrictSide.Left);
            items.Right = CreateSideItems(sessionId, incompatibleTrimmers.Right, incompatibleMatrixTrimmers.Right, StrictSide.Right);
            return items;
        }

        public BinauralConflictDecision[] ResolveConflict(string sessionId, StrictSide chosenSide)
        {
            var decisions = new List<BinauralConflictDecision>();
            if (incompatibleTrimmers == null)
                incompatibleTrimmers = trimmerManager.Value.GetIncompatibleTrimmers(sessionId);
            // The emptiness test runs on the unfiltered array, so a decision can still be added
            // with an empty TrimmerPaths array when the filter drops every trimmer.
            if (incompatibleTrimmers.Value(chosenSide).Length != 0)
            {
                var decision = new TrimmerConflictDecision
                {
                    Conflict = BinauralSettingsType.Trimmer,
                    Side = chosenSide,
                    TrimmerPaths = FilterTrimmers(incompatibleTrimmers.Value(chosenSide)).Select(c => c.Path).ToArray()
                };
                decisions.Add(decision);
            }

            // Checked separately from the trimmer cache, because IncompatibleSettings may not have
            // run before this.
            if (incompatibleMatrixTrimmers == null)
                incompatibleMatrixTrimmers = trimmerManager.Value.GetIncompatibleMatrixTrimmers(sessionId);
            if (incompatibleMatrixTrimmers.Value(chosenSide).Length != 0)
            {
                var decision = new TrimmerConflictDecision
                {
                    Conflict = BinauralSettingsType.MatrixTrimmer,
                    Side = chosenSide,
                    TrimmerPaths = FilterMatrixTrimmers(incompatibleMatrixTrimmers.Value(chosenSide)).Select(c => c.Path).ToArray()
                };
                decisions.Add(decision);
            }

            return decisions.ToArray();
        }

        public bool CanResolveConflict(Trimmer trimmer)
        {
            // Filters a one-element array, so the result says whether this handler's filter keeps
            // that single trimmer; a null result from the filter also yields false through the ?.
            // operator.
            var croppedSet = FilterTrimmers(new[] { trimmer });
            return croppedSet?.Length > 0;
        }

        public bool CanResolveConflict(MatrixTrimmer trimmer)
        {
            var croppedSet = FilterMatrixTrimmers(new[] { trimmer });
            return croppedSet?.Length > 0;
        }

        /// <summary>
        /// Items for one side, general group first and program groups after; programs is fetched on
        /// every call and later used by the program-group label delegates.
        /// </summary>
        protected virtual UIDataItem[] CreateSideItems(string sessionId, Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers, StrictSide side)
        {
            var programs = programManager.Value.GetCurrentConfiguration(sessionId);
            var stagedItems = new List<UIDataItem>();
            stagedItems.AddRange(AddGeneralItems(trimmers, matrixTrimmers));
            stagedItems.AddRange(AddProgramSpecificItems(trimmers, side, programs));
            return stagedItems.ToArray();
        }

        private IEnumerable<UIDataItem> AddProgramSpecificItems(Trimmer[] trimmers, StrictSide side, Sideable<InstrumentPrograms> programs)
        {
            var stagedItems = new List<UIDataItem>();
            // Groups program-specific trimmers by the slot named in their path; Enum.Parse throws
            // if that part is not a ProgramSlot name.
            var groupedTrimmers = FilterTrimmers(trimmers)?.Where(t => IsProgramSpecific(t.Path)).GroupBy(c => (ProgramSlot)Enum.Parse(typeof(ProgramSlot), TrimmerPath.GetPart(c.Path, TrimmerPathKey.ProgramSlot))).ToList();
            // Only these four slots get groups, in this fixed order, so trimmers grouped under any
            // other slot are left out of the view.
            var relevantProgramSlot = new[] { ProgramSlot.ClassA, ProgramSlot.ClassB, ProgramSlot.ClassC, ProgramSlot.ClassD };
            foreach (var programSlot in relevantProgramSlot)
            {
                var matchingProgramSlot = groupedTrimmers?.FirstOrDefault(c => c.Key == programSlot);
                if (matchingProgramSlot == null)
                    continue;

                var hierarchicalItem = new HierarchicalUIData();
                // The header label is computed when read, from the program configured in this slot
                // on this side.
                hierarchicalItem.SetResourceLabelDelegate(() => GetProgramString(programSlot, programs.Value(side)));
                var childItems = new List<UIDataItem>();
                foreach (var sideTrimmer in matchingProgramSlot)
                {
                    var specificTrimmerPath = TrimmerPath.GetPart(sideTrimmer.Path, TrimmerPathKey.TrimmerName);
                    var item = new UIDataItem { Id = specificTrimmerPath };
                    // Each loop iteration declares its own sideTrimmer, so every delegate labels
                    // its own trimmer.
                    item.SetResourceLabelDelegate(() => GetItemLabel(sideTrimmer));
                    childItems.Add(item);
                }
                // Without a sorting context children keep filter order; otherwise the sorting
                // service orders them by Id and Label.
                hierarchicalItem.Items.AddRange(string.IsNullOrEmpty(SortingContext) ? childItems : sortingService.Value.Sort(SortingContext, childItems, x => x.Id, x => x.Label));
                stagedItems.Add(hierarchicalItem);

            }
            return stagedItems;
        }

        private IEnumerable<UIDataItem> AddGeneralItems(Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers)
        {
            var stagedItems = new List<UIDataItem>();

            var generalList = FilterTrimmers(trimmers)?.Where(t => IsGeneral(t.Path)).ToList();
            var matrixList = FilterMatrixTrimmers(matrixTrimmers)?.Where(t => IsGeneral(t.Path)).ToList();
            // The header is added only when at least one general trimmer or matrix trimmer
            // survives filtering, so a side with none gets no empty group.
            if (generalList?.Count > 0 || matrixList?.Count > 0)
            {
                var hierarchicalGenericItem = new HierarchicalUIData { Id = "GeneralSettings", LabelKey = "String.IncompatibleSettings.General.Header" };
                var childItems = new List<UIDataItem>();
                if (generalList != null)
                {
                    foreach (var generalTrimmer in generalList)
                    {
                        var specificTrimmerPath = TrimmerPath.GetPart(generalTrimmer.Path, TrimmerPathKey.TrimmerName);
                        var item = new UIDataItem { Id = specificTrimmerPath };
                        item.SetResourceLabelDelegate(() => GetItemLabel(generalTrimmer));
                        childItems.Add(item);
                    }
                }
                if (matrixList != null)
                {
                    foreach (var matrixTrimmer in matrixList)
                    {
                        var specificTrimmerPath = TrimmerPath.GetPart(matrixTrimmer.Path, TrimmerPathKey.TrimmerName);
                        var item = new UIDataItem { Id = specificTrimmerPath };
                        item.SetResourceLabelDelegate(() => GetItemLabel(matrixTrimmer));
                        childItems.Add(item);
                    }
                }

                // Plain trimmers come before matrix trimmers, and this group is never passed
                // through the sorting service.
                hierarchicalGenericItem.Items.Reset(childItems);
                stagedItems.Add(hierarchicalGenericItem);
            }

            return stagedItems;
        }

        /// <summary>
        /// Null by default, which turns sorting off in AddProgramSpecificItems.
        /// </summary>
        protected virtual string SortingContext => null;

        /// <summary>
        /// Builds three resource keys from the trimmer name: for a trimmer named Foo with value On
        /// they are TrimmerPrefix + "Foo" and ValuePrefix + "Foo.On". The resolved format string
        /// then receives the header as argument 0 and the value as argument 1.
        /// </summary>
        protected string GetItemLabel(Trimmer trimmer)
        {
            var itemLabel = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.TrimmerName);
            var format = PhoenixStringResolver.Value.GetString(ValueFormat);
            var header = PhoenixStringResolver.Value.GetString(TrimmerPrefix + itemLabel);
            var value = PhoenixStringResolver.Value.GetString(ValuePrefix + itemLabel + "." + trimmer.Value);
            return string.Format(CultureInfo.InvariantCulture, format, header, value);
        }

        /// <summary>
        /// Same format and header lookup as for a plain trimmer, but the value text comes from
        /// GetMatrixTrimmerValue.
        /// </summary>
        protected string GetItemLabel(MatrixTrimmer trimmer)
        {
            var itemLabel = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.TrimmerName);
            var format = PhoenixStringResolver.Value.GetString(ValueFormat);
            var header = PhoenixStringResolver.Value.GetString(TrimmerPrefix + itemLabel);
            var value = GetMatrixTrimmerValue(trimmer);
            return string.Format(CultureInfo.InvariantCulture, format, header, value);
        }

        /// <summary>
        /// Empty by default, so without an override a matrix trimmer label shows its header with an
        /// empty value.
        /// </summary>
        protected virtual string GetMatrixTrimmerValue(MatrixTrimmer trimmer)
        {
            return string.Empty;
        }

        private string GetProgramString(ProgramSlot programSlot, InstrumentPrograms programs)
        {
            // Maps the slot to its position in the side's program array, then reads that slot's
            // program and rationale for the display text.
            var idx = ProgramManagerHelper.ToProgramIndex(programSlot);
            var slotConfiguration = programs.Programs[idx];
            return programInfoProvider.Value.GetProgramDisplayString(programSlot, slotConfiguration.ProgramValue, slotConfiguration.RationaleValue);
        }

        private static bool IsProgramSpecific(string path)
        {
            return !IsGeneral(path);
        }

        /// <summary>
        /// A path with no program-slot part, null or empty, counts as general; every other path is
        /// program-specific.
        /// </summary>
        private static bool IsGeneral(string path)
        {
            return string.IsNullOrEmpty(TrimmerPath.GetPart(path, TrimmerPathKey.ProgramSlot));
        }
    }
}
