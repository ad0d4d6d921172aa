/*
 * Holds the print dialog selections that SaveConfigurationDefaults stores and
 * LoadConfigurationDefaults reads back.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

using System.Collections.ObjectModel;

public class ReportConfigurationDefaults
{
    public string? TitlePageSelectedLayoutId { get; set; }

    public bool TitlePageSelected { get; set; }

    /// <summary>
    /// Get-only and created with the object, so entries are added to it rather than the collection
    /// being replaced.
    /// </summary>
    public Collection<DefaultReportOption> DefaultReportsOptions { get; } = new ();

    /// <summary>
    /// Storing <code>LanguagePreferences.Professional</code> id.
    /// </summary>
    public string? ProfessionalLanguageId { get; set; }

    /// <summary>
    /// Storing <code>LanguagePreferences.Client</code> id.
    /// </summary>
    public string? ClientLanguageId { get; set; }
}
