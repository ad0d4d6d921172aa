/*
 * Handles the Audiogram category, where ABRCorrections is stored as a Spectrum in client scope.
 * Unlike the other providers, SetPreference does not hand unknown elements to the base class: it
 * logs a warning and saves nothing. GetPreference still delegates unknown elements.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class AudiogramPreferenceProvider : PreferenceProviderBase, ILoggable
    {
        /// <summary>
        /// Returns null when no logger was supplied, because the logging import is optional and
        /// defaults to null.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private readonly Lazy<ILogging<AudiogramPreferenceProvider>> logging;


        [ImportingConstructor]
        public AudiogramPreferenceProvider(Lazy<IPreferencePersister> preferencePersister,
            [Instance(IsOptional = true)] Lazy<ILogging<AudiogramPreferenceProvider>> logging = null)
            : base(preferencePersister)
        {
            this.logging = logging;
            Category = "Audiogram";
        }


        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "ABRCorrections":
                    return PreferencePersister.LoadValue<Spectrum>(path, StorageScope.Client);

                default:
                    return base.GetPreference(path, type);
            }
        }

        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                case "ABRCorrections":
                    PreferencePersister.SaveValue(path, value, StorageScope.Client);
                    break;

                default:
                    // Placeholder {0} is filled with path.Category and {1} with path.Element,
                    // matching the argument order; the text simply places the element first.
                    this.Log().Warn("Attempted to set the unknown preference '{1}' in the {0}",
                        path.Category, path.Element);
                    break;
            }
        }


    }
}
