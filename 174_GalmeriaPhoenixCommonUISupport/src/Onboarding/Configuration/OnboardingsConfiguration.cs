/*
 * XML-serializable shapes of the onboarding configuration document: a root holding repeated
 * OnboardingData elements, each with string attributes, an optional InitialWindowData element and
 * repeated StepData elements. All values stay raw strings here; OnboardingDataProvider parses the
 * enums and fills in defaults.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support.Onboarding.Configuration;

[Serializable]
public class OnboardingsConfiguration
{
    /// <summary>
    /// Each OnboardingData element directly under the root becomes one entry, with no wrapping list
    /// element.
    /// </summary>
    [XmlElement("OnboardingData")]
    public List<OnboardingDataConfiguration> OnboardingsList { get; set; }
}

[Serializable]
public class OnboardingDataConfiguration
{
    [XmlAttribute]
    public string Id { get; set; }

    [XmlAttribute]
    public string CalloutId { get; set; }

    [XmlAttribute]
    public string InitialWindowId { get; set; }

    [XmlAttribute]
    public string Trigger { get; set; }

    [XmlAttribute]
    public string HeaderKey { get; set; }

    [XmlAttribute]
    public string ContentKey { get; set; }

    /// <summary>
    /// Stays null when the element is absent, and the provider then builds no initial window.
    /// </summary>
    [XmlElement]
    public StepDataConfiguration InitialWindowData { get; set; }

    /// <summary>
    /// Repeated StepData elements in document order give the step order, with step 1 first.
    /// </summary>
    [XmlElement("StepData")]
    public List<StepDataConfiguration> StepsData { get; set; }
}

[Serializable]
public class StepDataConfiguration
{
    [XmlAttribute]
    public string TargetId { get; set; }

    [XmlAttribute]
    public string HeaderKey { get; set; }

    [XmlAttribute]
    public string ContentKey { get; set; }
}
