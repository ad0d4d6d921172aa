/*
 * Entry point for the hearing-fitness module. Start logs, then reports a module identity change
 * for the hearing-fitness key with a new random GUID string on every call. It then runs onboarding
 * if needed, with the dashboard flow's StartAsync as the completion handler, so the dashboard
 * opens either right away or after onboarding ends. IsSupported projects the feature tracker onto
 * its wearing-time support flag.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Core.Navigation.Flows;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Navigation;

public class HearingFitnessFacade : IHearingFitnessFacade
{
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;
    private readonly IHearingFitnessFlow _hearingFitnessFlow;
    private readonly IHearingFitnessFeaturesTracker _hearingFitnessFeaturesTracker;
    private readonly IOnboardingFlow _onboardingFlow;
    private readonly IAppLogger<HearingFitnessFacade> _logger;
    /// <summary>
    /// The enum member's name as a string, computed once per instance.
    /// </summary>
    private readonly string _featureKey = GodzillaModulesKey.HearingFitness.ToString();

    public HearingFitnessFacade(
        IHearingFitnessFlow hearingFitnessFlow, 
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier, 
        IHearingFitnessFeaturesTracker hearingFitnessFeaturesTracker,
        IOnboardingFlow onboardingFlow,
        IAppLogger<HearingFitnessFacade> logger)
    {
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
        _hearingFitnessFlow = hearingFitnessFlow;
        _hearingFitnessFeaturesTracker = hearingFitnessFeaturesTracker;
        _onboardingFlow = onboardingFlow;
        _logger = logger;
    }

    public Task Start()
    {
        _logger.Information("Started loading Hearing Fitness overview");
        
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, Guid.NewGuid().ToString());

        // Onboarding decides when the dashboard flow starts; calling _hearingFitnessFlow directly
        // here would bypass it.
        return _onboardingFlow.StartIfNeededAsync(new CompletionHandler(_hearingFitnessFlow.StartAsync));
    }

    public IObservable<bool> IsSupported => _hearingFitnessFeaturesTracker.Select(x => x.IsWearingTimeSupported);
}
