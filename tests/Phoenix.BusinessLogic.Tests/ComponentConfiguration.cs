using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Phoenix.BusinessLogic.Tests;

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
