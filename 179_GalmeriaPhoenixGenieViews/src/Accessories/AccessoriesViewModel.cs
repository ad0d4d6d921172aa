/*
 * Builds the accessories screen. It is a view-collection view model that loads six named panels
 * through its base class and owns one AccessoriesOverview, which an injected factory creates.
 * Initialize and CleanupAfterClosing call the base class first and then forward to the overview,
 * so the overview follows the same lifecycle as the panels. When instrument settings may have
 * changed, the overview is refreshed only for events from the active fitting session.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;

    [Export(typeof(AccessoriesViewModel), IsSingleton = false)]
    public class AccessoriesViewModel : ViewCollectionViewModelBase
    {
        /// <summary>
        /// These are the panel names handed to LoadPanelsByName. The array can refer to constants
        /// declared below it because const values are fixed at compile time, so the declaration
        /// order does not matter.
        /// </summary>
        private static readonly string[] DesiredViews =
            new string[] { PhoneAccessoriesViewName, TvAccessoriesViewName, AudioClipViewName, AutophoneViewName, RemoteControlViewName, DaiFmViewName };
        private const string PhoneAccessoriesViewName = "PhoneAccessoriesView";
        private const string TvAccessoriesViewName = "TVAccessoriesView";
        private const string AudioClipViewName = "AudioClipAccessoriesView";
        private const string AutophoneViewName = "AutoPhoneAccessoriesView";
        private const string DaiFmViewName = "DaiFmAccessoriesView";
        private const string RemoteControlViewName = "RemoteControlAccessoriesView";

        [ImportingConstructor]
        public AccessoriesViewModel(Lazy<IViewFactoryCatalog> viewFactoryCatalog, IViewModelSupport viewModelSupport, AccessoriesOverview.Factory accessoriesOverviewFactory)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            TitleKey = "String.Accessories.Title";
            // The overview is built once per view model and is given "AccessoriesView" as its
            // argument. Later calls reuse that same instance.
            Accessories = accessoriesOverviewFactory("AccessoriesView");
        }

        public AccessoriesOverview Accessories { get; }

        public override void Initialize()
        {
            base.Initialize();
            Accessories.Initialize();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            Accessories.CleanupAfterClosing();
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            // The six names from DesiredViews are passed as they are, and the second argument is
            // left null.
            return LoadPanelsByName(DesiredViews, null);
        }

        protected override void RegisterCommands()
        {
            base.RegisterCommands();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Events that belong to another fitting session are ignored, so a change in a
            // different session does not refresh this overview.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                Accessories.Update();
            }
        }

        /// <summary>
        /// The fixed help id is used only when the base class returns null.
        /// </summary>
        public override string HelpId => base.HelpId ?? "Help.28_EndFitting_Accessories_iPhone";
    }
}
