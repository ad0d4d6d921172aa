/*
 * Defines the power bass control for the remote microphone on one side. It overrides both the
 * trimmer name and the unit name, so its path is built under "RemoteMic" instead of the
 * "PowerBass" unit that PowerBassData uses by default. The label, undo key, value labels and ids
 * come from PowerBassData.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    [Export(typeof(PowerBassAudioClip), IsSingleton = false)]
    public class PowerBassAudioClip : PowerBassData
    {
        [ImportingConstructor]
        public PowerBassAudioClip(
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

        /// <summary>
        /// The ids become "RemoteMicPowerBassModifier." followed by the value, and this name also
        /// serves as the sorting context.
        /// </summary>
        protected override string TrimmerName => "RemoteMicPowerBassModifier";

        /// <summary>
        /// This replaces PowerBassData's "PowerBass", so the path is
        /// TrimmerPath.Create(SystemPart.Device, side, "RemoteMic", "RemoteMicPowerBassModifier").
        /// </summary>
        protected override string UnitName => "RemoteMic";

        [ImportingFactory]
        public delegate PowerBassAudioClip Factory(StrictSide side);
    }
}
