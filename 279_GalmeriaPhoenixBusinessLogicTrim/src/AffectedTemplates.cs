namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

/// <summary>
/// Rule that limits linking or read-only handling to certain program templates and to trimmers
/// whose locator string matches wildcard include patterns and no exclude pattern.
/// </summary>
[DataContract]
public class AffectedTemplates
{
    private object includeTrimmerLock = new object();
    private object excludeTrimmerLock = new object();
    /// <summary>
    /// Regex lists are built lazily on first use and then cached, so changes to the query arrays
    /// after the first match have no effect.
    /// </summary>
    private List<Regex>? includeTrimmer;
    private List<Regex>? excludeTrimmer;

    [DataMember]
    [XmlArray("ProgramTemplateList")]
    public string[]? ProgramTemplateList { get; set; }

    [DataMember]
    [XmlArray("IncludeTrimmerQuery")]
    public string[]? IncludeTrimmerQuery { get; set; }

    [DataMember]
    [XmlArray("ExcludeTrimmerQuery")]
    public string[]? ExcludeTrimmerQuery { get; set; }

    private IReadOnlyCollection<Regex> IncludeTrimmerRegex
    {
        get
        {
            lock (this.includeTrimmerLock)
            {
                // The check and build happen under the lock so concurrent callers never see a
                // half-filled list.
                if (this.includeTrimmer is null)
                {
                    this.includeTrimmer = new List<Regex>();

                    if (this.IncludeTrimmerQuery is not null && this.IncludeTrimmerQuery.Any())
                    {
                        foreach (var include in this.IncludeTrimmerQuery)
                        {
                            this.includeTrimmer.Add(CreateRegex(include));
                        }
                    }
                    else
                    {
                        // No includes defined, so match all trimmers.
                        this.includeTrimmer.Add(CreateRegex(null));
                    }
                }

                return this.includeTrimmer;
            }
        }
    }

    private IReadOnlyCollection<Regex> ExcludeTrimmerRegex
    {
        get
        {
            lock (this.excludeTrimmerLock)
            {
                if (this.excludeTrimmer is null)
                {
                    this.excludeTrimmer = new List<Regex>();

                    if (this.ExcludeTrimmerQuery is not null)
                    {
                        foreach (var exclude in this.ExcludeTrimmerQuery)
                        {
                            excludeTrimmer.Add(CreateRegex(exclude));
                        }
                    }
                    else
                    {
                        // No excludes defined, so match all trimmers.
                        this.excludeTrimmer.Add(CreateRegex(null));
                    }
                }

                return this.excludeTrimmer;
            }
        }
    }

    /// <summary>
    /// Check if template name match one of the configured program templates.
    /// </summary>
    /// <param name="programTemplate">Template used by program.</param>
    /// <returns><c>true</c> if template is a match; otherwise <c>false</c>.</returns>
    public bool IsTemplateMatch(string programTemplate)
    {
        // If no program template(s) are defined, then always return that current template match the configured templates.
        if (this.ProgramTemplateList is null || !this.ProgramTemplateList.Any())
        {
            return true;
        }

        // Comparison is exact and case-sensitive, using default string equality.
        return this.ProgramTemplateList.Contains(programTemplate);
    }

    /// <summary>
    /// Check if trimmerLocator match an configured trimmer.
    /// </summary>
    /// <param name="trimmerLocator">Trimmer locator.</param>
    /// <returns><c>true</c> if trimmer match; otherwise <c>false</c>.</returns>
    /// <exception cref="ArgumentNullException" />
    public bool IsTrimmerMatch(TrimmerLocator trimmerLocator)
    {
        if (trimmerLocator == null)
        {
            throw new ArgumentNullException(nameof(trimmerLocator), "The value of TrimmerLocator is not set.");
        }

        // Matching runs against the locator's string form, so any change to
        // TrimmerLocator.ToString changes which rules apply.
        var path = trimmerLocator.ToString();

        // Test if the trimmer describe by path match anyone of the include queries defined in this rule.
        var isInclude = this.IncludeTrimmerRegex.Any(item => item.IsMatch(path));
        if (isInclude)
        {
            // Path match an include query, now test for a possible exclude.

            if (this.ExcludeTrimmerQuery is not null && this.ExcludeTrimmerQuery.Any())
            {
                // Test if the trimmer describe by path match anyone of the exclude queries defined in this rule.
                return !this.ExcludeTrimmerRegex.Any(item => item.IsMatch(path));
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Compiled regexes cost more to build but are cached per instance and reused on every match.
    /// </summary>
    private static Regex CreateRegex(string? query) =>
        new Regex(string.IsNullOrEmpty(query) ? ".*" : query.WildcardToRegex(), RegexOptions.Compiled);

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
        this.includeTrimmerLock = new object();
        this.excludeTrimmerLock = new object();
    }
}
