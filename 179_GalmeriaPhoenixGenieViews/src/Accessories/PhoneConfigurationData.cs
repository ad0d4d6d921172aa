/*
 * Acts as the base class for phone-stream option controls. It fixes the unit name to
 * "IPhoneStream", so StreamConfigurationData builds each subclass's trimmer path and other-side
 * path under that unit. The dependencies and the optional side are passed to the base class
 * unchanged.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;

    public abstract class PhoneConfigurationData : StreamConfigurationData
    {
        protected PhoneConfigurationData(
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
        }

        /// <summary>
        /// For example, the loudness subclass gets the path TrimmerPath.Create(SystemPart.Device,
        /// side, "IPhoneStream", "GeneralLoudness").
        /// </summary>
        protected override string UnitName => "IPhoneStream";
    }
}
