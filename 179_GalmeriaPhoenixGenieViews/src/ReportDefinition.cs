using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// A base serializable report source definition.
  /// </summary>
  [Serializable]
  public class ReportDefinition
  {
    #region Properties

    /// <summary>
    /// Gets or sets a unique identifier, for a certain report / printout definition (e.g. on each level).
    /// </summary>
    /// <value>The unique identifier string.</value>
    [XmlAttribute("Id")]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the description key.
    /// </summary>
    /// <value>The key.</value>
    [XmlAttribute("DescriptionKey")]
    public string DescriptionKey { get; set; }

    #endregion
  }

  /// <summary>
  /// A serializable report source definition, including email template for a print job.
  /// </summary>
  [Serializable]
  public class SingleReportDefinition : ReportDefinition
  {
    #region Properties

    /// <summary>
    /// Gets or sets the printout id.
    /// </summary>
    /// <value>The printout id.</value>
    [XmlAttribute("PrintoutId")]
    public PrintoutId PrintoutId { get; set; }

    /// <summary>
    /// If not null, restrict usage to given market (refer to <see cref="TargetMarket"/> enum).
    /// </summary>
    [XmlAttribute("ValidMarket")]
    public string ValidMarket { get; set; }
    #endregion
  }

  /// <summary>
  /// A serializable report source definition, with sub-definitions for a printout template (sorted by Id).
  /// </summary>
  [Serializable]
  public class MultipleReportDefinition : ReportDefinition
  {
    #region Properties

    /// <summary>
    /// Gets or sets a group of single report definition options.
    /// </summary>
    /// <value>The array of report definitions.</value>
    [XmlArray("Options")]
    public SingleReportDefinition[] Options { get; set; }
    #endregion
  }

  /// <summary>
  /// A serializable report source group, with a group of report definition options
  /// </summary>
  [Serializable]
  public class ReportGroupDefinition : ReportDefinition
  {
    #region Properties

    /// <summary>
    /// Gets or sets a group of report definitions.
    /// </summary>
    /// <value>The array of report definitions.</value>
     [XmlArrayItem("MultipleReportDefinition", typeof(MultipleReportDefinition))]
     [XmlArrayItem("SingleReportDefinition", typeof(SingleReportDefinition))]
     [XmlArrayItem("ReportGroupDefinition", typeof(ReportGroupDefinition))]
     public ReportDefinition[] Configurations { get; set; }
    #endregion
  }
}
