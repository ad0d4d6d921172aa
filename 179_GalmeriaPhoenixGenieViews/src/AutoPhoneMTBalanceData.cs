/*
 * Pairs a left and a right view-model for the AutoPhoneMTBalance trimmer of the AuxDetection unit,
 * and forwards Initialize, SubscribeToEvents and UnsubscribeFromEvents to both sides, left first.
 * Each side is built by an injected factory that is given a StrictSide. Each side supplies the
 * path, label keys, ids and undo text its base class asks for. It reloads itself when a trimmer
 * change includes the AutoPhoneProgram trimmer of the same side.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;
using System.Linq;
using System.Globalization;


namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(AutoPhoneMTBalanceData), IsSingleton = false)]
    public class AutoPhoneMTBalanceData : NotifyPropertyChanged
    {
        [ImportingConstructor]
        public AutoPhoneMTBalanceData(AutoPhoneMTBalanceSideData.Factory autoPhoneMTBalanceSideDataFactory)
        {
            // Both sides are created once here and exposed through get-only properties, so they
            // cannot be replaced afterwards.
            this.Left = autoPhoneMTBalanceSideDataFactory(StrictSide.Left);
            this.Right = autoPhoneMTBalanceSideDataFactory(StrictSide.Right);
        }

        public AutoPhoneMTBalanceSideData Left
        {
            get;
        }

        public AutoPhoneMTBalanceSideData Right
        {
            get;
        }

        public void Initialize()
        {
            this.Left.Initialize();
            this.Right.Initialize();
        }

        public void SubscribeToEvents()
        {
            this.Left.SubscribeToEvents();
            this.Right.SubscribeToEvents();
        }

        public void UnsubscribeFromEvents()
        {
            this.Left.UnsubscribeFromEvents();
            this.Right.UnsubscribeFromEvents();
        }

        /// <summary>
        /// A Factory for <see cref="AutoPhoneMTBalanceData"/>
        /// </summary>
        [ImportingFactory]
        public delegate AutoPhoneMTBalanceData Factory();
    }

    /// <summary>
    /// Most behaviour comes from TrimmerBasedHierarchicalUIData; this type only supplies the fixed
    /// names, keys and paths the base class asks for, plus a reload rule.
    /// </summary>
    [Export(typeof(AutoPhoneMTBalanceSideData), IsSingleton = false)]
    public class AutoPhoneMTBalanceSideData : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// The value is inserted at {0}, so a value of "High" yields the key
        /// "String.Common.AutoPhoneMTBalance.High.Label".
        /// </summary>
        private const string LabelKeyFormat = "String.Common.AutoPhoneMTBalance.{0}.Label";

        [ImportingConstructor]
        public AutoPhoneMTBalanceSideData(StrictSide side, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager, Lazy<IEventAggregator> eventAggregator, Lazy<IFittingSupport> fittingSupport, Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
        {
        }

        public override string Path
        {
            get
            {
                // Side is nullable in the base class; the factory always passes one, but the path
                // cannot be built without it, hence the exception.
                if (this.Side.HasValue)
                {
                    return TrimmerPath.Create(SystemPart.Unit, this.Side.Value, "AuxDetection", "AutoPhoneMTBalance");
                }

                throw new InvalidOperationException("This is sideable trimmer and it requires a Side to be defined.");
            }
        }
        protected override string UnitName => "AuxDetection";

        protected override string TrimmerName => "AutoPhoneMTBalance";

        protected override string UndoRedoFormatKey => "String.UndoRedo.AutoPhoneAccessories.AutoPhoneMTBalance.Format(Value)";

        protected override string SortingContext => "AutoPhoneMTBalance";

        protected override string GetValueLabelKey(string value)
        {
            return string.Format(CultureInfo.InvariantCulture, LabelKeyFormat, value);
        }

        protected override string GetId(string value)
        {
            // A value of "High" gives the id "AutoPhoneMTBalance.High".
            return $"AutoPhoneMTBalance.{value}";
        }

        protected override void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);
            // Like Path, this relies on Side having a value; reading Value on an empty nullable
            // throws InvalidOperationException.
            string autoPhonePath = TrimmerPath.Create(SystemPart.Unit, this.Side.Value, "AuxDetection", "AutoPhoneProgram");

            // The match is an exact string comparison against every changed path. When this side's
            // AutoPhoneProgram trimmer changes, the side is reinitialised after the base class has
            // handled the event.
            if (eventData.TrimmerPath.ToList().Contains(autoPhonePath))
            {
                this.Initialize();
            }
        }

        /// <summary>
        /// A Factory for <see cref="AutoPhoneMTBalanceSideData"/>
        /// </summary>
        [ImportingFactory]
        public delegate AutoPhoneMTBalanceSideData Factory(StrictSide side);
    }
}
