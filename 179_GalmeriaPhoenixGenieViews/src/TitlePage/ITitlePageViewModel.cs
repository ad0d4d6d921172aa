using System.Windows;
using System.Windows.Media;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TitlePage;

/// <summary>
/// TitlePage view model interface
/// </summary>
public interface ITitlePageViewModel
{
    /// <summary>
    /// Gets the logo alignment
    /// </summary>
    HorizontalAlignment Alignment { get; }

    /// <summary>
    /// Gets the Image
    /// </summary>
    ImageSource Image { get; }

    /// <summary>
    /// Gets the template to use
    /// </summary>
    string TemplateName { get; }

    /// <summary>
    /// Gets the patient information data
    /// </summary>
    HierarchicalUIData PatientInformation { get; }

    /// <summary>
    /// Gets the hcp information
    /// </summary>
    HierarchicalUIData HcpInformation { get; }

    /// <summary>
    /// Gets the table of contents
    /// </summary>
    HierarchicalUIData TableOfContents { get; }
}
