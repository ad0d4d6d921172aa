/*
 * Adapts the shared pediatric advanced navigator preferences view model by supplying only a
 * preference group name, a context and a tab label key. All other behavior comes from the base
 * class. The base receives the optional logger's value, or null when no logger is supplied.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences;

/// <summary>
/// Exported as non-singleton, so each import gets its own instance.
/// </summary>
[Export(typeof(PediatricOpenSoundNavigatorPreferencesViewModel), IsSingleton = false)]
public class PediatricOpenSoundNavigatorPreferencesViewModel : PediatricAdvancedNavigatorPreferencesViewModelBase
{
    [ImportingConstructor]
    public PediatricOpenSoundNavigatorPreferencesViewModel(
        IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager,
        Lazy<IPhoenixStringResolver> stringResolver, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry,
        [Instance(IsOptional = true)] Lazy<ILogging<PediatricOpenSoundNavigatorPreferencesViewModel>> logging = null)
        : base(viewModelSupport, preferenceManager, stringResolver, assemblyRegistry, logging?.Value)
    {
    }

    protected override string GroupName => "ConfigureOsnPediatrics";

    protected override string Context => "Osn";

    protected override string TabLabelKey => "String.Preferences.ConfigurePediatrics.OpenSoundNavigator.Tab.Label";
}
