/*
 * Supplies a fixed list of assemblies to search for preferences, exported as a singleton
 * IPreferenceAssemblyRegistry.
 */
using Galmeria.Phoenix.GenieViews.AcousticsPreferences;
using System.Reflection;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
// using Galmeria.Phoenix.GenieViews.DefaultRationalePreferences;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ControlsPreferences
{
    [Export(typeof(IPreferenceAssemblyRegistry), IsSingleton = true)]
    public class GeniePreferenceAssemblyRegistry : IPreferenceAssemblyRegistry
    {
        /// <summary>
        /// Each assembly is found through a type it contains, so moving one of those types to
        /// another assembly changes what is searched. The array is built once per instance.
        /// </summary>
        public Assembly[] AssembliesForPreferenceLookup { get; } = new[]
        {
            typeof(AcousticsPreferencesViewModel).Assembly,
            typeof(UpdatePreferenceProvider).Assembly, 
            typeof(Audiometry).Assembly,
            typeof(PreferencePanelViewModelBase).Assembly,
            typeof(GeniePreferenceAssemblyRegistry).Assembly
        };
    }
}
