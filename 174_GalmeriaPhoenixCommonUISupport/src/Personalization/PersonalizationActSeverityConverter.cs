using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  /// <summary>
  /// Converts single value of ACT to a severity. Also provides conversion between PersonalizationActSeverity and translation keys 
  /// </summary>
  public static class PersonalizationActSeverityConverter
  {
    /// <summary>
    /// Calculates a severity based on an ACT value. Values below 4 are Normal, below 7 Mild, below 10 Moderate, otherwise Severe
    /// </summary>
    /// <param name="actValue"></param>
    /// <returns></returns>
    public static PersonalizationActSeverity FromValue(double actValue)
    {
      // Bands are half-open: 3.9 is Normal, 4 is Mild, 7 is Moderate and 10 or more is Severe.
      // That includes the 16 maximum.
      if (actValue < 4)
      {
        return PersonalizationActSeverity.Normal;
      }

      if (actValue < 7)
      {
        return PersonalizationActSeverity.Mild;
      }

      if (actValue < 10)
      {
        return PersonalizationActSeverity.Moderate;
      }

      // act >= 10
      return PersonalizationActSeverity.Severe;
    }

    private sealed class ToStringEntry
    {
      public readonly string PersonalProfileKey;
      public readonly string ClientReportKey;

      public ToStringEntry(string personalProfileKey, string clientReportKey)
      {
        this.PersonalProfileKey = personalProfileKey;
        this.ClientReportKey = clientReportKey;
      }
    }

    /// <summary>
    /// Every enum value needs an entry here, or the lookups throw KeyNotFoundException.
    /// </summary>
    private static readonly IReadOnlyDictionary<PersonalizationActSeverity, ToStringEntry> enumToStringLabel = new Dictionary<PersonalizationActSeverity, ToStringEntry>
    {
      { PersonalizationActSeverity.Mild, new ToStringEntry("String.PersonalProfile.Act.Mild", "String.ClientReport.Act.ActValue.Severity.Mild") },
      { PersonalizationActSeverity.Moderate, new ToStringEntry("String.PersonalProfile.Act.Moderate", "String.ClientReport.Act.ActValue.Severity.Moderate") },
      { PersonalizationActSeverity.Normal, new ToStringEntry("String.PersonalProfile.Act.Normal", "String.ClientReport.Act.ActValue.Severity.Normal") },
      { PersonalizationActSeverity.Severe, new ToStringEntry("String.PersonalProfile.Act.Severe", "String.ClientReport.Act.ActValue.Severity.Severe") }
    };

    /// <summary>
    /// Provides translation key, usable by IPhoenixStringResolver for a PersonalizationActSeverity enum value
    /// </summary>
    public static string ToPersonalProfileLabelKey(PersonalizationActSeverity value)
    {
      return enumToStringLabel[value].PersonalProfileKey;
    }

    /// <summary>
    /// Provides the Client Report translation key for a PersonalizationActSeverity enum value
    /// </summary>
    public static string ToClientReportLabelKey(PersonalizationActSeverity value)
    {
      return enumToStringLabel[value].ClientReportKey;
    }
  }
}
