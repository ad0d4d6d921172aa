/*
 * Feature-toggle converter that shows an element when its feature is enabled and collapses it
 * otherwise. Only the parameterless constructor assigns Visible and Collapsed. The internal
 * constructor, which takes injected dependencies, leaves TrueValue and FalseValue as the base
 * class has them.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    public class FeatureToggleToVisibilityConverter : FeatureToggleToObjectConverter<Visibility>
    {
        public FeatureToggleToVisibilityConverter() : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>(),
            new Lazy<ILogging>(() => 
                    Phoenix.Application.ApplicationCore.ServiceLocator.Current.GetInstance<ILogging<FeatureToggleToVisibilityConverter>>()))
        {
            TrueValue = Visibility.Visible;
            FalseValue = Visibility.Collapsed;
        }

        internal FeatureToggleToVisibilityConverter(Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration, Lazy<ILogging> logger = null)
            : base(featureTogglesConfiguration, logger)
        {
        }
    }
}
