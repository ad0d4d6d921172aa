/*
 * Maps a feature toggle's state to one of two values and ignores the bound value itself. The
 * generic converter decides which feature to check, asks the feature toggle configuration whether
 * it is enabled, and returns the TrueValue or FalseValue inherited from BooleanToObjectConverter.
 * The non-generic subclass fixes the result type to object and wraps its logger lookup in a Lazy,
 * so the logger is resolved only when an error is first logged.
 */
using System;
using System.Windows.Data;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    public class FeatureToggleToObjectConverter : FeatureToggleToObjectConverter<object>
    {
        public FeatureToggleToObjectConverter() : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>(), 
            new Lazy<ILogging>(() => Phoenix.Application.ApplicationCore.ServiceLocator.Current
                .GetInstance<ILogging<FeatureToggleToObjectConverter>>()))
        {
        }

        internal FeatureToggleToObjectConverter(Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration, Lazy<ILogging> logger = null):base(featureTogglesConfiguration, logger)
        {
        }
    }

    public class FeatureToggleToObjectConverter<T> : BooleanToObjectConverter<T>
    {
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;
        private readonly Lazy<ILogging> logger;

        /// <summary>
        /// Optional Parameter. Has to specify a Feature Name in code or SelectString in XAML
        /// </summary>
        public FeatureName? FeatureName { get; set; }

        internal FeatureToggleToObjectConverter(Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration, Lazy<ILogging> logger = null)
        {
            this.featureTogglesConfiguration = featureTogglesConfiguration;
            this.logger = logger;
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return IsFeatureEnabled(parameter) ? TrueValue : FalseValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the bound source untouched in a two-way binding.
            return Binding.DoNothing;
        }

        private bool IsFeatureEnabled(object parameter)
        {

            FeatureName featureName;

            // The FeatureName property takes precedence: the converter parameter is parsed only
            // while FeatureName is unset, so a ConverterParameter is ignored once FeatureName is
            // assigned.
            if (FeatureName != null)
            {
                featureName = FeatureName.Value;
            }
            else if (Enum.TryParse(parameter.ToString(), out FeatureName featureNameByParameter))
            {
                featureName = featureNameByParameter;
            }
            else
            {
                // A parameter that names no known feature logs an error, if a logger was given,
                // and counts as disabled, so FalseValue is returned.
                logger?.Value.Error($"Couldn't find requested FeatureToggle.\n{nameof(FeatureName)} is null and ConverterParameter '{parameter}' is not a known FeatureToggle.");

                return false;
            }

            // A missing configuration, or one that resolves to null, also yields false.
            return featureTogglesConfiguration?.Value?.IsEnabled(featureName) == true;
        }
    }
}
