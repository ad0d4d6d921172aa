using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The component configuration documents the tests' system has, by component and document name.
/// </summary>
internal sealed class ComponentConfiguration : IQueryComponentConfiguration
{
    private readonly Dictionary<(string, string), XElement> documents;

    public ComponentConfiguration(Dictionary<(string, string), XElement> documents)
    {
        this.documents = documents;
    }

    public XElement GetConfigurationDocument(string componentName, string documentName) =>
        TryGetConfigurationDocument(componentName, documentName) ?? throw new KeyNotFoundException($"{componentName}/{documentName}");

    public XElement TryGetConfigurationDocument(string componentName, string documentName) =>
        documents.TryGetValue((componentName, documentName), out var document) ? document : null;
}

/// <summary>
/// The feature toggles the tests' system has switched on (none unless given).
/// </summary>
internal sealed class FeatureToggles : Galmeria.Phoenix.Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration
{
    private readonly Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName[] enabled;

    public FeatureToggles(params Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName[] enabled)
    {
        this.enabled = enabled;
    }

    public bool IsEnabled(Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName featureName) => enabled.Contains(featureName);
}
