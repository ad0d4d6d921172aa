/*
 * Shows a map page for locating hearing aids and expands its drawer shortly after navigation. When
 * the view model has a last known location, the map opens centred on it with a one-kilometre
 * radius; otherwise it keeps its default region. The "UX.FindMyHearingAids.Open" measurement gets
 * a step during construction and is finished in OnNavigatedTo.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Microsoft.Maui.Maps;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids
{
    public partial class FindMyHearingAidView : OneAppContentPage, INavigationAware
    {
        private readonly IPerformanceMeasurementService _performanceMeasurementService;
        private FindMyHearingAidsViewModel ViewModel => (base.ViewModel as FindMyHearingAidsViewModel)!;

        public FindMyHearingAidView(FindMyHearingAidsViewModel viewModel, IPerformanceMeasurementService performanceMeasurementService)
            : base(viewModel)
        {
            _performanceMeasurementService = performanceMeasurementService;
            _performanceMeasurementService.ContinueMeasurement("UX.FindMyHearingAids.Open")?.RecordStep("FindMyHearingAidView Initialization start");
            // Assigned before InitializeComponent because this get-only property raises no change
            // notification, so it must hold its value before the markup loads.
            CenterMapCommand = ReactiveCommand.CreateFromTask(OnCenterMapCommandExecuted);

            InitializeComponent();

            var lastKnownLocation = ViewModel?.LastKnownLocation;
            if (lastKnownLocation != null)
            {
                var lastKnownPosition = new Location(lastKnownLocation.Latitude, lastKnownLocation.Longitude);
                var initialRegion = MapSpan.FromCenterAndRadius(lastKnownPosition, Distance.FromKilometers(1));
                Map.SetInitialRegion(initialRegion);
            }
        }

        public ICommand CenterMapCommand { get; }

        public void OnNavigatedTo()
        {
            _performanceMeasurementService.ContinueMeasurement("UX.FindMyHearingAids.Open")
                ?.RecordStep("FindMyHearingAidView ready for interaction")
                ?.Finish();

            var delayAnimation = CreateDelayAnimation();
            // Nothing changes per frame, so the animation only acts as a timer: its finished
            // callback expands the drawer about 250 ms after navigation.
            delayAnimation.Commit(this, "drawerWait", 16, 250, null, (d, b) =>
            {
                Drawer.IsExpanded = true;
            });
        }

        private Animation CreateDelayAnimation()
        {
            return new Animation
            {
                Duration = 1
            };
        }

        private Task OnCenterMapCommandExecuted()
        {
            // Without a view model the command completes without moving the map.
            if (ViewModel == null) return Task.CompletedTask;

            Map.CenterMap();
            return Task.CompletedTask;
        }
    }
}
