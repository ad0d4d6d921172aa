/*
 * A DataTrigger whose Binding only takes effect while a feature toggle is enabled. The
 * XamlSetMarkupExtension hook sends Binding assignments made in XAML to SetBinding. SetBinding
 * installs the real binding when the feature is on, or a never-matching one when it is off. XAML
 * may set Binding before FeatureName, so SetBinding parks the binding and the FeatureName setter
 * applies it again. When neither Binding nor Value is given, the FeatureName setter makes the
 * trigger match exactly when the feature is enabled.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI;

[System.Windows.Markup.XamlSetMarkupExtension(nameof(OnReceiveMarkupExtension))]
public class FeatureToggleSpecificDataTrigger : DataTrigger
{
    /// <summary>
    /// Resolved only when IsFeatureEnabled runs with a FeatureName set. A null value counts as
    /// disabled.
    /// </summary>
    private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggleConfiguration;

    private FeatureName? featureName;

    private BindingBase? pendingBinding;

    public FeatureToggleSpecificDataTrigger()
        : this(LazyServiceLocator.GetInstance<IQueryFeatureTogglesConfiguration>())
    {
    }

    /// <summary>
    /// Lets the configuration be passed in directly instead of through the service locator.
    /// </summary>
    internal FeatureToggleSpecificDataTrigger(Lazy<IQueryFeatureTogglesConfiguration> featureToggleConfiguration)
    {
        this.featureToggleConfiguration = featureToggleConfiguration;
    }

    public FeatureName? FeatureName
    {
        get => featureName;
        set
        {
            featureName = value;

            if (pendingBinding != null)
            {
                // Re-applies the parked binding now that the feature can be checked.
                SetBinding(pendingBinding);
            }
            else if (Binding == null && Value == DependencyProperty.UnsetValue)
            {
                // Binds to a constant source. Enabled gives IsEnabled true, which equals Value
                // true, so the trigger is active. Disabled gives false, which is not equal to
                // true. The toggle is read once, here.
                Binding = new Binding(nameof(DefaultBinding.IsEnabled)) { Source = new DefaultBinding(IsFeatureEnabled()) };
                Value = true;
            }
        }
    }

    /// <summary>
    /// When the feature is off, the binding is replaced by an empty binding compared against a new
    /// object. It never matches, so the trigger stays inactive. Before FeatureName is set, the
    /// binding is kept for it and Value is left as given.
    /// </summary>
    private void SetBinding(BindingBase value)
    {
        // The binding is kept only while FeatureName is unset, so the FeatureName setter can apply
        // it later.
        pendingBinding = FeatureName.HasValue ? null : value;

        if (IsFeatureEnabled())
        {
            Binding = value;
        }
        else
        {
            Binding = new Binding();
            if (FeatureName.HasValue)
            {
                Value = new object();
            }
        }
    }

    private bool IsFeatureEnabled()
    {
        if (FeatureName.HasValue)
        {
            // A missing configuration or a false answer both count as disabled.
            return featureToggleConfiguration.Value?.IsEnabled(FeatureName.Value) ?? false;
        }

        return false;
    }

    public static void OnReceiveMarkupExtension(object targetObject, XamlSetMarkupExtensionEventArgs eventArgs)
    {
        if (targetObject == null)
        {
            throw new ArgumentNullException(nameof(targetObject));
        }

        if (eventArgs == null)
        {
            throw new ArgumentNullException(nameof(eventArgs));
        }

        // Only Binding assignments made with a BindingBase are intercepted. Setting Handled stops
        // XAML from assigning the binding directly. Everything else falls through to CallBase.
        if (targetObject is FeatureToggleSpecificDataTrigger behavior && eventArgs.Member.Name == nameof(Binding))
        {
            if (eventArgs.MarkupExtension is BindingBase binding)
            {
                behavior.SetBinding(binding);
                eventArgs.Handled = true;
                return;
            }
        }

        eventArgs.CallBase();
    }

    /// <summary>
    /// An immutable source with no change notification, so the default binding never updates after
    /// creation.
    /// </summary>
    private sealed class DefaultBinding
    {
        public bool IsEnabled { get; }

        public DefaultBinding(bool isFeatureEnabled)
        {
            IsEnabled = isFeatureEnabled;
        }
    }
}
