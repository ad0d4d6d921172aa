/*
 * Base for volume-control range sliders; it supplies only the undo/redo action name and leaves the
 * key prefix to subclasses.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators
{
    public abstract class VolumeControlRangeBase : ValueRangeSlider
    {
        protected VolumeControlRangeBase(Lazy<IEventAggregator> eventAggregator, Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager) : base(eventAggregator, provideFittingSession, selectionSupport, trimmerManager, undoRedoManager)
        {
        }

        protected override string CreateUndoActionString(IReadOnlyList<MatrixTrimmerDelta> deltas, StrictSide[] sides)
        {
            // The key is "{prefix}.{range part}.{direction}", with both suffixes taken from the
            // deltas; the helper turns it and the affected sides into the displayed action name.
            return UndoRedoActionHelper.GetUndoRedoActionName($"{UndoRedoKeyPrefix}.{GetRangePartUndoActionSuffix(deltas)}.{GetDirectionUndoActionSuffix(deltas)}", sides);
        }

        /// <summary>
        /// Each subclass gives its own prefix, so the undo entries of different sliders get
        /// distinct keys.
        /// </summary>
        protected abstract string UndoRedoKeyPrefix { get; }
    }
}
