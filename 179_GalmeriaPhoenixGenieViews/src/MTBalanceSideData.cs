/*
 * Exposes the MTBalance trimmer of the AuxDetection unit as side-specific hierarchical UI data,
 * with one instance per StrictSide. The export is not a singleton, so instances come from the
 * Factory delegate, and the base class receives the side together with the trimmer, undo/redo,
 * program, coupling and event services. The overrides supply the trimmer path for this side and
 * for the opposite side, along with the string keys for labels, ids, undo text and sorting. They
 * also add a subscription that reinitializes the data when the program manager state changes for
 * the current fitting session.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
	/// <summary>
	/// Side aware version of the MT balance trimmer.
	/// </summary>
	[Export(new[] { typeof(MTBalanceSideData) }, IsSingleton = false)]
	public class MTBalanceSideData : TrimmerBasedHierarchicalUIData
	{
		const string LabelKeyFormat = "String.Common.MTBalance.{0}.Label";

		[ImportingConstructor]
		public MTBalanceSideData(
			StrictSide side,
			Lazy<ITrimmerManager> trimmerManager,
			Lazy<IUndoRedoManager> undoRedoManager,
			Lazy<IProgramManager> programManager,
			Lazy<ISideCouplingManager> sideCouplingManager,
			Lazy<IEventAggregator> eventAggregator,
			Lazy<IFittingSupport> fittingSupport,
			Lazy<ISelectionSupport> selectionSupport,
			Lazy<ISortingService> sortingService)
			: base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
		{
		}

		// The path always names the box and ProgramSlot.Program1, so it never varies with the
		// program; a null Side throws instead of building a path.
		public override string Path
		{
			get 
			{
				if (Side.HasValue)
				{
					return TrimmerPath.Create(SystemPart.Box, Side.Value, ProgramSlot.Program1, UnitName, TrimmerName);
				}

				throw new InvalidOperationException("This is sideable trimmer and it requires a Side to be defined.");
			}
		}

		// Builds the same path with Side flipped, so it names the opposite side's trimmer.
		protected override string OtherSidePath
		{
			get
			{
				if (Side.HasValue)
				{
					return TrimmerPath.Create(SystemPart.Box, Side.Value.Flip(), ProgramSlot.Program1, UnitName, TrimmerName);
				}

				throw new InvalidOperationException("Side is undefined");
			}
		}

		protected override string UnitName { get { return "AuxDetection"; } }

		protected override string TrimmerName { get { return "MTBalance"; } }

		protected override string UndoRedoFormatKey { get { return "String.UndoRedo.BasicFittingControls.MTBalance.Format(Value)"; } }

		protected override string SortingContext { get { return "MTBalance"; } }

		// The invariant culture keeps the key the same under every UI culture; a value of 3 gives
		// "String.Common.MTBalance.3.Label".
		protected override string GetValueLabelKey(string value)
		{
			return string.Format(CultureInfo.InvariantCulture, LabelKeyFormat, value);
		}

		protected override string GetId(string value)
		{
			return "MTBalance." + value;
		}

		public override void SubscribeToEvents()
		{
			base.SubscribeToEvents();
			SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
		}

		public override void UnsubscribeFromEvents()
		{
			base.UnsubscribeFromEvents();
			UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
		}

		// Events from other fitting sessions are ignored, and a matching session reruns Initialize
		// to reload the data.
		void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
		{
			if (e.FittingSessionId == this.FittingSupport.Value.SessionId)
			{
				Initialize();
			}
		}

		[ImportingFactory]
		public delegate MTBalanceSideData Factory(StrictSide side);
	}
}
