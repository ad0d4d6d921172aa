using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{

  /// <summary>
  /// This class handles SelectionData storage.
  /// </summary>
  [Export(typeof(IDataItemHandler), IsSingleton = true)]
  internal sealed class SelectionDataHandler : IDataItemHandler, ILoggable
  {
    private readonly IQueryHipcModel hipcModel;

    private readonly ISelectionEngine selectionEngine;

    private readonly IDevelopmentModelSelectionEngine developmentModelSelectionEngine;

    /// <summary>
    /// Gets the Instance of the logging facility
    /// </summary>
    public ILogging Logging { get; private set; }

    /// <summary>Initializes a new instance of the <see cref="SelectionDataHandler"/> class.</summary>
    /// <param name="selectionEngine">The selection engine.</param>
    /// <param name="hipcModel">The hipc model.</param>
    /// <param name="developmentModelSelectionEngine">The development model selection engine.</param>
    /// <param name="logging">The logging</param>
    [ImportingConstructor]
    public SelectionDataHandler(IQueryHipcModel hipcModel, ISelectionEngine selectionEngine, IDevelopmentModelSelectionEngine developmentModelSelectionEngine, [Instance(IsOptional = true)] ILogging<SelectionDataHandler> logging = null)
    {
      this.hipcModel = hipcModel;
      this.selectionEngine = selectionEngine;
      this.developmentModelSelectionEngine = developmentModelSelectionEngine;
      this.Logging = logging;
    }

    /// <summary>
    /// Only data items of this type are routed here; HandleVersion still checks the type itself.
    /// </summary>
    public DataItemType SupportedDataType => DataItemType.SelectionData;

    /// <summary>
    /// Creates a SelectionData object from the given session data.
    /// </summary>
    /// <param name="sessionData">The session data to retrieve the selection data from.</param>
    /// <returns>An array of <see cref="PersistentData"/> objects or null is no Instrument data is present in the session</returns>
    public PersistentData[] Create(SessionData sessionData)
    {
      // One object is created per selected side
      List<PersistentData> dataList = new List<PersistentData>();
      // A session with no instrument selection yields null instead of an empty array.
      if (sessionData.InstrumentSelection != null)
      {
        // All sides share one guid so the left and right items can be recognised as one session's
        // selection.
        string guid = Guid.NewGuid().ToString();
        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
          SelectionData selectionData = new SelectionData(guid)
          {
            Side = side,
            InstrumentSelectionData = sessionData.InstrumentSelection.Value(side),
            FittingSoftwareVersion = sessionData.FittingSoftwareVersion
          };
          // Must follow the initializer, since it reads the InstrumentSelectionData just assigned.
          selectionData.SetReleasePackageVersion();
          dataList.Add(selectionData);
        }
      }

      // Null rather than an empty array is the contract documented above; callers must check for
      // it.
      return dataList.Count > 0 ? dataList.ToArray() : null;
    }

    /// <summary>
    /// Assigns the session data to the given session object.
    /// </summary>
    /// <param name="data">The SelectionData object whose data to apply to the session.</param>
    /// <param name="sessionData">The session to apply the selection data to.</param>
    public void SetToSession(PersistentData data, SessionData sessionData)
    {
      if (data is SelectionData selectionData)
      {
        if (sessionData.InstrumentSelection == null)
        {
          // Created lazily so the first side loaded initialises the container and a later side
          // adds to it.
          sessionData.InstrumentSelection = new Sideable<InstrumentSelectionData>();
        }

        // Parse the release package version back into the Hipc key so it is used when deserializing
        selectionData.ParseReleasePackageVersion();
        // In some cases the selection is null - but in a serialized version is not.
        if (selectionData.InstrumentSelectionData != null)
        {
          sessionData.InstrumentSelection.Assign(selectionData.Side, selectionData.InstrumentSelectionData);
        }

        // Runs even when the selection itself was null, so the software version is still recorded.
        Utils.UpdatePersistedFittingSoftwareVersion(sessionData, data.FittingSoftwareVersion);
      }
    }

    public bool HandleVersion(DataItem dataItem, OfficePersister.XmlContentVersion versions, bool performUpgrade)
    {
      if (dataItem != null && dataItem.DataType == DataItemType.SelectionData)
      {
        // Only the major version decides; minor differences within a major version are accepted
        // unchanged.
        switch (versions.XmlSrcMajorVersion)
        {
          // Versions 0 and 1 share one converter that rebuilds the key from the legacy XML shape.
          case 0:
          case 1:
            if (performUpgrade)
            {
              this.UpgradeFormatFromVersion0_1(dataItem);
            }

            // True means the version is supported; with performUpgrade false this only reports
            // whether an upgrade exists.
            return true;
          case 2:
            if (performUpgrade)
            {
              this.UpgradeFormatFromVersion2(dataItem);
            }

            return true;
          case 3:
            if (performUpgrade)
            {
              this.UpgradeFromVersion3(dataItem);
            }

            return true;
          // Current format: nothing to convert.
          case 4:
            return true;
        }
      }

      // An unknown major version, a null item or another data type is rejected.
      return false;
    }

    /// <summary>
    /// Validate session data that have previously been loaded
    /// </summary>
    /// <param name="dataItem">The SelectionData to validate</param>    
    public LoadResult Validate(DataItem dataItem)
    {
      try
      {
        // A parse failure throws XmlException and ends in the catch below; other exception types
        // propagate to the caller.
        var selectionData = Utils.DeserializeFromXmlString<SelectionData>(dataItem.Data);

        if (selectionData?.InstrumentSelectionData != null)
        {
          selectionData.ParseReleasePackageVersion();
          var conflictInfo = this.developmentModelSelectionEngine.GetInstrumentConflictDetails(selectionData.InstrumentSelectionData.InstrumentKey);
          // Only a development model with an actual conflict blocks loading; ordinary instruments
          // skip straight to the acoustics check.
          if (conflictInfo.IsDevelopmentModel && conflictInfo.ConflictType != DevelopmentModelConflictType.None)
          {
            string message = this.developmentModelSelectionEngine.GetInstrumentConflictInfo(selectionData.Side.ToString(), conflictInfo);
            return new LoadResult() { Result = ValidationResult.InvalidReuseDevelopmentModel, Info = message };
          }

          // If hcpModel doesn't contain our product... we can simply create one later
          var isAcousticsValidForInstrument = this.hipcModel.IsAcousticsConfigurationValidForInstrument(selectionData.InstrumentSelectionData.InstrumentKey.ToHearingDeviceConfiguration());
          // Compared with false explicitly; any other result continues to the generation step.
          if (isAcousticsValidForInstrument == false)
          {
            return new LoadResult() { Result = ValidationResult.InvalidAcoustics };
          }

          // It would have been nicer to perform this during "upgrade" - however there is no requirement for dataitems corresponding to
          // session data to be restored in any specific order (i.e. it's not guaranteed that the settings are available in upgrade)
          // Be aware that the generation may depend on comparing it to the settings got from a previous session, see TIN-2090.
          this.SetInstrumentGeneration(selectionData);

          // Success requires a non-null selection; data with no instrument selection falls through
          // to InvalidAcoustics.
          return new LoadResult() { Result = ValidationResult.Success };
        }
      }
      catch (XmlException ex)
      {
        // The warning is logged and the item is then reported as InvalidAcoustics, the same as an
        // empty selection.
        this.Log().Warn("Unable to parse session data for validation", ex);
      }

      return new LoadResult() { Result = ValidationResult.InvalidAcoustics };
    }

    /// <summary>Upgrade SelectionData format from version 0.1 to 1.0 (or whatever ordinal was greater than 0.1)</summary>
    /// <param name="dataItem">The data item.</param>
    private void UpgradeFormatFromVersion0_1(DataItem dataItem)
    {
      // Both elements must exist; First throws if InstrumentHipcKey or Acoustics is absent from
      // the stored XML.
      XDocument document = XDocument.Parse(dataItem.Data);
      var hipcKeyData = document.Root.Descendants("InstrumentHipcKey").First();
      var acousticsData = document.Root.Descendants("Acoustics").First();

      // The legacy key and acoustics are read as separate fragments because the current
      // SelectionData type no longer maps them.
      InstrumentHipcKey oldhipcKey = Utils.DeserializeFromXmlString<InstrumentHipcKey>(hipcKeyData.ToString());
      Acoustics acoustics = Utils.DeserializeFromXmlString<Acoustics>(acousticsData.ToString());

      SelectionData selectionData = Utils.DeserializeFromXmlString<SelectionData>(dataItem.Data);

      // Must run before ProductModuleVersion is cleared on the next lines, since it is consumed
      // here.
      var brandedInstrument = this.CreateBrandedInstrumentFromLegacyHipcKey(oldhipcKey, acoustics.AcousticOptions, selectionData.ReleasePackageVersion, selectionData.ProductModuleVersion);
      selectionData.ClassVersion = SelectionData.LatestPersistentDataVersion();
      selectionData.ProductModuleVersion = null;
      selectionData.InstrumentSelectionData.InstrumentKey = brandedInstrument;
      selectionData.InstrumentSelectionData.AcousticsVerified = acoustics.AcousticsVerified;
      // Generation is worked out from the new branded key, so it has to follow the key assignment.
      this.SetInstrumentGeneration(selectionData);
      selectionData.SetReleasePackageVersion();
      // Legacy serials pack a digit count into the top bits; see CorrectLegacySerialNumber.
      selectionData.InstrumentSelectionData.SerialNumber = CorrectLegacySerialNumber(selectionData.InstrumentSelectionData.SerialNumber);
      selectionData.InstrumentSelectionData.CompanionSerialNumber = CorrectLegacySerialNumber(selectionData.InstrumentSelectionData.CompanionSerialNumber);

      // THIS IS NEEDED TO ENSURE THAT NEW AIDEX INSTRUMENTS GETS THE CORRECT ORDERING OF THEIR COMPANION ID'S
      // THIS IS A HACK TO ENSURE THAT A DIAMOND WILL GET THIS_COMPANION_ID PROPERTIES CALCULATED AT NEXT FETTE -- DO NOT RE_USE
      selectionData.InstrumentSelectionData.ThisCompanionId = string.Empty;
      // Emptied so the companion ordering is recalculated rather than carried over from the legacy
      // data.
      selectionData.InstrumentSelectionData.OtherCompanionId = string.Empty;
      selectionData.InstrumentSelectionData.SetIdentityResolvingKey = null;
      // Written back in place; HandleVersion does not rerun, so this result must already be in the
      // current format.
      dataItem.Data = Utils.SerializeToXmlString(selectionData);
    }

    /// <summary>Corrects a legacy serial number - the upper four bits hold the number of digits, the remaining bits the number itself.</summary>
    /// <param name="legacySerialNumber">The serial number.</param>
    /// <returns>System.String.</returns>
    private static string CorrectLegacySerialNumber(string legacySerialNumber)
    {
      // Empty or null serials become null, so an empty string is not preserved.
      if (string.IsNullOrEmpty(legacySerialNumber))
      {
        return null;
      }

      // Throws on non-numeric text or values above uint.MaxValue; no fallback is taken.
      uint legacySerialNumberInt = uint.Parse(legacySerialNumber, System.Globalization.CultureInfo.InvariantCulture);
      // Top four bits give the digit count, 0 to 15.
      uint part1 = legacySerialNumberInt >> 28;
      // Keeps the low 28 bits. Example: 0x70003039 gives width 7 and number 12345, formatted as
      // "0012345".
      legacySerialNumberInt = legacySerialNumberInt & 0xfffffff;
      // A count of 0 or less than the actual digits just prints the number without padding,
      // because D never truncates.
      return legacySerialNumberInt.ToString(FormattableString.Invariant($"D{part1}"), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Creates the branded instrument from legacy hipc key.</summary>
    /// <param name="hipcKey">The hipc key.</param>
    /// <param name="acoustics">The acoustics.</param>
    /// <param name="releasePackageVersion">Version of the release package.</param>
    /// <param name="productModelVersion">Version of the product model.</param>
    /// <returns>HipcConfiguration.</returns>
    private HipcConfiguration CreateBrandedInstrumentFromLegacyHipcKey(InstrumentHipcKey hipcKey, AcousticOption[] acoustics, string releasePackageVersion, string productModelVersion)
    {
      // new Version throws on a malformed string; null stays null.
      var legacymodel = new LegacyHipckey()
      {
        BatterySize = hipcKey.BatterySize,
        FittingLevel = hipcKey.FittingLevel,
        ProductModel = hipcKey.ProductModel,
        HardwareCapabilities = hipcKey.HardwareCapabilities,
        ProductModelVersion = productModelVersion == null ? (Version)null : new Version(productModelVersion),
        Style = hipcKey.Style,
        ReleasePackageVersion = releasePackageVersion == null ? (Version)null : new Version(releasePackageVersion)
      };

      // Each acoustic type missing from the array yields null; a duplicate type uses the first
      // entry, because Array.Find stops at the first match.
      var legacyacoustics = new LegacyAcoustics()
      {
        Earpiece = Array.Find(acoustics, a => a.AcousticType == AcousticType.Earpiece)?.Value,
        Hook = Array.Find(acoustics, a => a.AcousticType == AcousticType.Hook)?.Value,
        Tubing = Array.Find(acoustics, a => a.AcousticType == AcousticType.Tubing)?.Value,
        Vent = Array.Find(acoustics, a => a.AcousticType == AcousticType.Vent)?.Value,
        SpeakerUnit = Array.Find(acoustics, a => a.AcousticType == AcousticType.SpeakerUnit)?.Value
      };
      // The conversion into the current key format is done by the hipc model.
      return this.hipcModel.CreateBrandedInstrumentFromLegacyHipckey(legacymodel, legacyacoustics).ToHipcConfiguration();
    }

    /// <summary>Upgrade SelectionData format from version 2.0 to 3.0 (or whatever ordinal was greater than 2.0)</summary>
    /// <param name="dataItem">The data item.</param>
    private void UpgradeFormatFromVersion2(DataItem dataItem)
    {
      var selectionData = Utils.DeserializeFromXmlString<SelectionData>(dataItem.Data);

      var hcpHipcKey = selectionData.InstrumentSelectionData.InstrumentKey;
      // Version.Parse throws when ReleasePackageVersion is null or malformed, so version 2 data is
      // expected to carry it.
      hcpHipcKey.SetProperty(new VersionProperty("ReleasePackageVersion", Version.Parse(selectionData.ReleasePackageVersion)));
      // Acoustics are corrected before the key is rebuilt, so the branded instrument is created
      // from the resolved values.
      this.selectionEngine.ResolveIncorrectlyMergedAcoustics(hcpHipcKey);
      selectionData.InstrumentSelectionData.InstrumentKey = this.hipcModel.CreateBrandedInstrumentFromLegacyHipcConfiguration(hcpHipcKey.ToPropertyDictionary()).ToHipcConfiguration();

      this.SetInstrumentGeneration(selectionData);
      selectionData.SetReleasePackageVersion();
      selectionData.ClassVersion = SelectionData.LatestPersistentDataVersion();
      dataItem.Data = Utils.SerializeToXmlString(selectionData);
    }

    /// <summary>Upgrade SelectionData format from version 3.0 to 4.0 (or whatever ordinal was greater than 3.0)</summary>
    /// <param name="dataItem">The data item.</param>
    private void UpgradeFromVersion3(DataItem dataItem)
    {
      var selectionData = Utils.DeserializeFromXmlString<SelectionData>(dataItem.Data);
      // Restores the release package into the key before its acoustics are resolved and its
      // generation is looked up.
      selectionData.ParseReleasePackageVersion();

      var hipcKey = selectionData.InstrumentSelectionData.InstrumentKey;

      this.selectionEngine.ResolveIncorrectlyMergedAcoustics(hipcKey);
      selectionData.ClassVersion = SelectionData.LatestPersistentDataVersion();
      this.SetInstrumentGeneration(selectionData);
      dataItem.Data = Utils.SerializeToXmlString(selectionData);
    }

    /// <summary>
    /// The generation is stored as major.minor text, for example "1.0".
    /// </summary>
    private void SetInstrumentGeneration(SelectionData selectionData)
    {
      if (selectionData.InstrumentSelectionData == null)
      {
        return;
      }

      try
      {
        var versionInfo = this.hipcModel.GetVersionInformation(selectionData.InstrumentSelectionData.InstrumentKey.ToHearingDeviceConfiguration());
        // A missing version result or generation falls back to 1.0.
        var generation = versionInfo?.Generation ?? new Version(1, 0);
        // The 2 in ToString(2) keeps only major and minor, so 2.3.1 is stored as "2.3".
        selectionData.InstrumentSelectionData.InstrumentGeneration = generation.ToString(2);
      }
      catch
      {
        // This should never happen, but to be safe
        selectionData.InstrumentSelectionData.InstrumentGeneration = new Version(1, 0).ToString(2);
      }
    }
  }

  /// <summary>
  /// Persistent data for InstrumentHipcKey
  /// Changes to this class can be:
  /// -Minor: When adding or removing daa members, increment the CurrentSelectionDataClassVersionMinor constant
  /// -Minor if not key: When changing the data structure which is not limited to either renaming a property, changing a property type 
  /// or changing the whole structure of the class increment the CurrentSelectionDataClassVersionMajor constant as well as writing a converter
  /// -Minor if key: When changing the way a member field is used, e.g. delivering a new value to an old unit/session data
  /// increment the CurrentSelectionDataClassVersion as well as writing a converter and checking if it could break backwards compitability
  /// </summary>
  public class InstrumentHipcKey
  {
    /// <summary>Initializes a new instance of the <see cref="InstrumentHipcKey"/> class.</summary>
    public InstrumentHipcKey()
    {

    }
    /// <summary>The battery size.</summary>
    public string BatterySize;

    /// <summary>The fitting level.</summary>
    public string FittingLevel;

    /// <summary>The hardware capabilities.</summary>
    public string[] HardwareCapabilities;

    /// <summary>The product model.</summary>
    public string ProductModel;

    /// <summary>Gets or sets the release package version.</summary>
    /// <value>The release package version.</value>
    public Version ReleasePackageVersion;

    /// <summary>The style.</summary>
    public string Style;
  }

  /// <summary>
  /// An acoustic option of the legacy Acoustics data
  /// </summary>
  public class AcousticOption
  {
    /// <summary>Gets or sets the type of the acoustic.</summary>
    /// <value>The type of the acoustic.</value>
    public AcousticType AcousticType { get; set; }

    /// <summary>Gets or sets the value.</summary>
    /// <value>The value.</value>
    public string Value { get; set; }
  }

  /// <summary>
  /// Persistent data for Acoustics
  /// Changes to this class can be:
  /// -Minor: When adding or removing daa members, increment the CurrentSelectionDataClassVersionMinor constant
  /// -Minor if not key: When changing the data structure which is not limited to either renaming a property, changing a property type 
  /// or changing the whole structure of the class increment the CurrentSelectionDataClassVersionMajor constant as well as writing a converter
  /// -Minor if key: When changing the way a member field is used, e.g. delivering a new value to an old unit/session data
  /// increment the CurrentSelectionDataClassVersion as well as writing a converter and checking if it could break backwards compitability
  /// </summary>
  public class Acoustics
  {
    /// <summary>The acoustic options.</summary>
    public AcousticOption[] AcousticOptions;

    /// <summary>Gets or sets a value indicating whether [acoustics verified].</summary>
    /// <value><c>true</c> if [acoustics verified]; otherwise, <c>false</c>.</value>
    public bool AcousticsVerified { get; set; }
  }
}
