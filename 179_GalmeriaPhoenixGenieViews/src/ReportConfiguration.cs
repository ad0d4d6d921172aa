using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// A serializable configuration definition of the available reports.
  /// </summary>
  [Serializable]
  public class ReportConfiguration
  {
    /// <summary>
    ///   Gets or sets the clinic reports / printout definition.
    /// </summary>
    [XmlElement("ClinicReports")]
    public ReportGroupDefinition ClinicReports { get; set; }

    /// <summary>
    ///   Gets or sets the patient reports / printout definition.
    /// </summary>
    [XmlElement("PatientReports")]
    public ReportGroupDefinition PatientReports { get; set; }
  }
}
