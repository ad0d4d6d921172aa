/*
 * Acts as the shared base class for streaming option controls that move along a named range, such
 * as softer to louder. Subclasses supply the unit, trimmer and range names. This class turns them
 * into paths, ids, undo text keys and a single indicator graphic. Value tooltips are loaded from
 * trimmer metadata by LoadValueDescriptions, cached in a field, and read back by
 * GetValueDescription. The two sides are coupled symmetrically.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using System.Collections.Generic;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public abstract class StreamConfigurationData : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// This stays null until LoadValueDescriptions finds metadata. While it is null, every
        /// value description is null.
        /// </summary>
        private IDictionary<string, object> tooltips;

        protected StreamConfigurationData(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            StrictSide? side = null)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
            // This reads the abstract OptionsRange during construction, before any subclass
            // constructor body has run. An override therefore must not depend on state that a
            // subclass constructor sets.
            Description = OptionsRange;
        }

        protected abstract string OptionsRange { get; }

        #region Overrides of UIDataBase

        public override string Path => TrimmerPath.Create(SystemPart.Device, Side, UnitName, TrimmerName);

        /// <summary>
        /// A null side stays null through ?. and is passed on, so this does not throw the way
        /// PowerBassData does.
        /// </summary>
        protected override string OtherSidePath => TrimmerPath.Create(SystemPart.Device, Side?.Flip(), UnitName, TrimmerName);

        protected override string UndoRedoFormatKey => "String.UndoRedo.Options.Format(TrimmerName.ChangeType)";

        /// <summary>
        /// The method returns two keys, the trimmer-specific head and a range-and-direction detail.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            string head = "String.UndoRedo.Accessories." + TrimmerName;
            string detail = "String.UndoRedo.Options.Range." + OptionsRange;
            // Only a positive change counts as an increase, so a change of zero falls to
            // ".Decrease". For example, GeneralLoudness with SofterToLouder and a RelativeChange
            // of 2 gives "String.UndoRedo.Accessories.GeneralLoudness" and
            // "String.UndoRedo.Options.Range.SofterToLouder.Increase".
            detail += data.RelativeChange > 0
                ? ".Increase"
                : ".Decrease";
            return new[] { head, detail };
        }

        protected override string GetValueLabelKey(string value)
        {
            // None of the values gets a label key.
            return null;
        }

        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        protected override string GetGraphicKey(string value)
        {
            // Every value shows the same indicator graphic, whatever the value is.
            return "PreferredSettings.Indicator";
        }

        protected override Coupling CouplingType => Coupling.Symmetrical;

        protected override void LoadValueDescriptions(Trimmer trimmer)
        {
            // The cast throws InvalidCastException if the fitting support object does not
            // implement IProvideFittingSession.
            string sessionId = ((IProvideFittingSession)FittingSupport.Value).SessionId;
            var metadatas = TrimmerManager.Value.GetTrimmerMetaData(sessionId, new[] { trimmer.Path });
            // When no metadata comes back, the method returns early and leaves tooltips as they
            // were, which is null on the first call.
            if (metadatas == null)
            {
                return;
            }

            // Only the first metadata entry is used, and it matches the single path requested
            // above.
            tooltips = AccessoriesTooltipProvider.GetTooltips(metadatas[0], TrimmerName);
        }

        protected override object GetValueDescription(string value)
        {
            // Values without a tooltip, or any value before the tooltips are loaded, return null
            // instead of throwing.
            if (this.tooltips == null || !this.tooltips.ContainsKey(value))
            {
                return null;
            }

            return this.tooltips[value];
        }
        #endregion Overrides of UIDataBase
    }
}
