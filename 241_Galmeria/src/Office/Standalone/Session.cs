/*
 * Holds one client session: identifiers, creation dates, serialized data, descriptions, data
 * format versions and dirty flags for several record groups. Client-private and remote-control
 * records are kept once per session, while audiogram, selection, fitting and instrument-logging
 * records are kept in Sideable containers with one value per side. SetAllDirty sets or clears
 * every dirty flag at once. Equals combines several private comparisons, each covering one group
 * of fields. Clone builds a new Session and copies the fields one by one, walking every StrictSide
 * for the sided values.
 */
using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.Standalone
{
  public class Session : ISession, IStandaloneSessionSummary, ICloneable
  {
    private int id;
    private int clientId;
    /// <summary>
    /// Set to local time by DateTime.Now when the object is built, so a Session made by Clone also
    /// gets the time of cloning here.
    /// </summary>
    private DateTime creationDate = DateTime.Now;

    /// <summary>
    /// Two single flags plus four sided flags; SetAllDirty, IsDirtyEqual and Clone must each cover
    /// all six.
    /// </summary>
    private bool isClientPrivateDirty;
    private bool isRemoteControlDirty;
    /// <summary>
    /// The Sideable fields are readonly and created here, so they are never null; callers change
    /// values through a side and never swap the container.
    /// </summary>
    private readonly Sideable<bool> isAudiogramDirty = new();
    private readonly Sideable<bool> isSelectionDirty = new();
    private readonly Sideable<bool> isFittingDirty = new();
    private readonly Sideable<bool> isInstrumentLoggingDirty = new();

    private int clientPrivateId;
    private int remoteControlId;
    private readonly Sideable<int> audiogramId = new();
    private readonly Sideable<int> selectionId = new();
    private readonly Sideable<int> fittingId = new();
    private readonly Sideable<int> instrumentLoggingId = new();

    private DateTime clientPrivateCreationDate;
    private DateTime remoteControlCreationDate;
    private readonly Sideable<DateTime> audiogramCreationDate = new();
    private readonly Sideable<DateTime> fittingCreationDate = new();
    private readonly Sideable<DateTime> selectionCreationDate = new();
    private readonly Sideable<DateTime> instrumentLoggingCreationDate = new();

    private string clientPrivateData;
    private string clientPrivateDescription;
    private string remoteControlData;
    private string remoteControlDescription;
    private string remoteControlName;
    private string remoteControlSerialNumber;
    private readonly Sideable<string> audiogramData = new();
    private readonly Sideable<int> audiogramModuleId = new();
    private readonly Sideable<string> selectionData = new();
    private readonly Sideable<string> selectionDescription = new();
    private readonly Sideable<string> fittingData = new();
    private readonly Sideable<string> fittingDescription = new();
    private readonly Sideable<string> instrumentName = new();
    private readonly Sideable<string> instrumentSerialNumber = new();
    private readonly Sideable<string> instrumentLoggingData = new();
    private readonly Sideable<string> instrumentLoggingDescription = new();

    /// <summary>
    /// Nullable, so a session can hold no version at all; AreDataFormatVersionsEqual uses the
    /// static Equals, which treats two nulls as equal.
    /// </summary>
    private int? clientPrivateDataFormatVersion;
    private int? remoteControlDataFormatVersion;
    /// <summary>
    /// Unlike the other sided values, these are get-only auto-properties with no backing field, so
    /// Clone and AreDataFormatVersionsEqual reach them through the properties.
    /// </summary>
    public Sideable<int?> AudiogramDataFormatVersion { get; } = new();
    public Sideable<int?> SelectionDataFormatVersion { get; } = new();
    public Sideable<int?> FittingDataFormatVersion { get; } = new();
    public Sideable<int?> InstrumentLoggingDataFormatVersion { get; } = new();

    /// <summary>
    /// Starts as an empty string rather than null, so a new session has no journal text.
    /// </summary>
    private string journal = string.Empty;

    public Session()
    {
      // Clears both single flags and both sides of each sided flag, so a new Session reports
      // nothing as changed.
      SetAllDirty(false);
    }

    #region public properties

    #region Identifying properties. Used on the server side only
    public int Id
    {
      get => id;
      set => id = value;
    }

    public int ClientId
    {
      get => clientId;
      set => clientId = value;
    }

    public DateTime CreationDate
    {
      get => creationDate;
      set => creationDate = value;
    }

    public FittingSystems FittingSystem { get; set; }

    public int ModuleId { get; set; }

    public int ClientPrivateId
    {
      get => clientPrivateId;
      set => clientPrivateId = value;
    }

    public int RemoteControlId
    {
      get => remoteControlId;
      set => remoteControlId = value;
    }
    /// <summary>
    /// Each getter returns the session's own Sideable instance, so setting a side through it
    /// changes this session directly.
    /// </summary>
    public Sideable<int> AudiogramId => audiogramId;
    public Sideable<int> AudiogramModuleId => audiogramModuleId;
    public Sideable<int> SelectionId => selectionId;
    public Sideable<int> FittingId => fittingId;
    public Sideable<int> InstrumentLoggingId => instrumentLoggingId;

    public int? ClientPrivateDataFormatVersion
    {
      get => clientPrivateDataFormatVersion;
      set => clientPrivateDataFormatVersion = value;
    }

    public int? RemoteControlDataFormatVersion
    {
      get => remoteControlDataFormatVersion;
      set => remoteControlDataFormatVersion = value;
    }

    #endregion

    #region Creation dates. Used on the client side only
    public DateTime ClientPrivateCreationDate
    {
      get => clientPrivateCreationDate;
      set => clientPrivateCreationDate = value;
    }

    public DateTime RemoteControlCreationDate
    {
      get => remoteControlCreationDate;
      set => remoteControlCreationDate = value;
    }

    public Sideable<DateTime> AudiogramCreationDate => audiogramCreationDate;

    public Sideable<DateTime> FittingCreationDate => fittingCreationDate;

    public Sideable<DateTime> SelectionCreationDate => selectionCreationDate;

    public Sideable<DateTime> InstrumentLoggingCreationDate => instrumentLoggingCreationDate;
    #endregion
    #region data properties

    public string ClientPrivateData
    {
      get => clientPrivateData;
      set => clientPrivateData = value;
    }

    public string ClientPrivateDescription
    {
      get => clientPrivateDescription;
      set => clientPrivateDescription = value;
    }

    public string RemoteControlData
    {
      get => remoteControlData;
      set => remoteControlData = value;
    }

    public string RemoteControlName
    {
      get => remoteControlName;
      set => remoteControlName = value;
    }

    public string RemoteControlSerialNumber
    {
      get => remoteControlSerialNumber;
      set => remoteControlSerialNumber = value;
    }

    public string RemoteControlDescription
    {
      get => remoteControlDescription;
      set => remoteControlDescription = value;
    }

    public Sideable<string> AudiogramData => audiogramData;

    /// <summary>
    /// Nullable double compared by IsDataEqual with the static Equals: null and null match, null
    /// and 2.5 do not, and 2.5 and 2.5 do.
    /// </summary>
    public double? AudibleContrastThreshold { get; set; }

    public Sideable<string> SelectionData => selectionData;

    public Sideable<string> SelectionDescription => selectionDescription;

    public Sideable<string> FittingData => fittingData;

    public Sideable<string> FittingDescription => fittingDescription;

    public Sideable<string> InstrumentName => instrumentName;

    public Sideable<string> InstrumentSerialNumber => instrumentSerialNumber;

    public Sideable<string> InstrumentLoggingData => instrumentLoggingData;

    public Sideable<string> InstrumentLoggingDescription => instrumentLoggingDescription;
    #endregion
    #region Dirty flag properties

    public bool IsClientPrivateDirty
    {
      get => isClientPrivateDirty;
      set => isClientPrivateDirty = value;
    }

    public bool IsRemoteControlDirty
    {
      get => isRemoteControlDirty;
      set => isRemoteControlDirty = value;
    }

    public Sideable<bool> IsAudiogramDirty => isAudiogramDirty;

    public Sideable<bool> IsSelectionDirty => isSelectionDirty;

    public Sideable<bool> IsFittingDirty => isFittingDirty;

    public Sideable<bool> IsInstrumentLoggingDirty => isInstrumentLoggingDirty;

    public string Journal
    {
      get => journal;
      set => journal = value;
    }

    #endregion
    #endregion

    /// <summary>
    /// Writes the same value to all ten flag slots: the two single flags and the Left and Right
    /// values of each of the four sided flags. Passing true marks every record group as changed on
    /// both sides.
    /// </summary>
    public void SetAllDirty(bool dirty)
    {
      isClientPrivateDirty = dirty;
      isRemoteControlDirty = dirty;
      isAudiogramDirty.Left = dirty;
      isAudiogramDirty.Right = dirty;
      isSelectionDirty.Left = dirty;
      isSelectionDirty.Right = dirty;
      isFittingDirty.Left = dirty;
      isFittingDirty.Right = dirty;
      isInstrumentLoggingDirty.Left = dirty;
      isInstrumentLoggingDirty.Right = dirty;
    }

    /// <summary>
    /// Uses only id; since Equals returns false whenever ids differ, any two equal sessions hash
    /// the same. Changing Id while the session sits in a hash-based collection moves it to a
    /// different bucket.
    /// </summary>
    public override int GetHashCode()
    {
      return id.GetHashCode();
    }

    /// <summary>
    /// Checks run cheapest first: reference identity, type, the two plain ids, then the grouped
    /// comparisons, and the first mismatch returns false.
    /// </summary>
    public override bool Equals(object otherSession)
    {
      // otherSession is typed object, so == here compares references; the same instance is equal
      // without further checks.
      if (this == otherSession)
      {
        return true;
      }
      // The type pattern also fails on null, so Equals(null) returns false.
      if (otherSession is not Session testSession)
      {
        return false;
      }
      // The one that MUST be equal (no null checks)
      if (id != testSession.id || clientId != testSession.clientId)
      {
        return false;
      }
      if (!IsDirtyEqual(testSession))
      {
        return false;
      }
      if (!IsIdEqual(testSession))
      {
        return false;
      }
      if (!AreCreationDatesEqual(testSession))
      {
        return false;
      }
      if (!IsDataEqual(testSession))
      {
        return false;
      }
      if (!AreDataFormatVersionsEqual(testSession))
      {
        return false;
      }

      // These tests are required to take care of null values
      if (!Equals(audiogramModuleId, testSession.audiogramModuleId))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// DateTime.Equals compares ticks only and ignores Kind, so a local and a UTC value with the
    /// same ticks count as equal. The sided dates go through Sideable's own Equals.
    /// </summary>
    private bool AreCreationDatesEqual(Session otherSession)
    {
      if (!clientPrivateCreationDate.Equals(otherSession.clientPrivateCreationDate) ||
          !remoteControlCreationDate.Equals(otherSession.remoteControlCreationDate) ||
          !audiogramCreationDate.Equals(otherSession.audiogramCreationDate) ||
          !fittingCreationDate.Equals(otherSession.fittingCreationDate) ||
          !selectionCreationDate.Equals(otherSession.selectionCreationDate) ||
          !instrumentLoggingCreationDate.Equals(otherSession.InstrumentLoggingCreationDate) ||
          !clientPrivateCreationDate.Equals(otherSession.clientPrivateCreationDate))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The static Equals boxes each int?: null against null is equal, null against 3 is not, and 3
    /// against 3 is equal. The four sided versions are compared as Sideable instances.
    /// </summary>
    private bool AreDataFormatVersionsEqual(Session otherSession)
    {
      if (!Equals(clientPrivateDataFormatVersion, otherSession.clientPrivateDataFormatVersion))
      {
        return false;
      }
      if (!Equals(remoteControlDataFormatVersion, otherSession.remoteControlDataFormatVersion))
      {
        return false;
      }
      if (!Equals(AudiogramDataFormatVersion, otherSession.AudiogramDataFormatVersion))
      {
        return false;
      }
      if (!Equals(SelectionDataFormatVersion, otherSession.SelectionDataFormatVersion))
      {
        return false;
      }
      if (!Equals(FittingDataFormatVersion, otherSession.FittingDataFormatVersion))
      {
        return false;
      }
      if (!Equals(InstrumentLoggingDataFormatVersion, otherSession.InstrumentLoggingDataFormatVersion))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The two single flags use plain bool comparison; each sided flag defers to Sideable.Equals.
    /// </summary>
    private bool IsDirtyEqual(Session otherSession)
    {
      if (isClientPrivateDirty != otherSession.isClientPrivateDirty ||
          isRemoteControlDirty != otherSession.isRemoteControlDirty ||
          !isAudiogramDirty.Equals(otherSession.isAudiogramDirty) ||
          !isSelectionDirty.Equals(otherSession.isSelectionDirty) ||
          !isFittingDirty.Equals(otherSession.isFittingDirty) ||
          !isInstrumentLoggingDirty.Equals(otherSession.isInstrumentLoggingDirty))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Plain ints are compared with !=; the sided ids use Sideable.Equals.
    /// </summary>
    private bool IsIdEqual(Session otherSession)
    {
      if (clientPrivateId != otherSession.clientPrivateId ||
          remoteControlId != otherSession.remoteControlId ||
          !audiogramId.Equals(otherSession.audiogramId) ||
          !selectionId.Equals(otherSession.selectionId) ||
          !fittingId.Equals(otherSession.fittingId) ||
          !instrumentLoggingId.Equals(otherSession.instrumentLoggingId))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Strings go through the static Equals, which is ordinal and case-sensitive: "Abc" and "abc"
    /// differ, and null differs from an empty string. The sided data and descriptions are compared
    /// as whole Sideable instances.
    /// </summary>
    private bool IsDataEqual(Session otherSession)
    {
      if (!Equals(clientPrivateData, otherSession.clientPrivateData))
      {
        return false;
      }
      if (!Equals(clientPrivateDescription, otherSession.clientPrivateDescription))
      {
        return false;
      }
      if (!Equals(remoteControlData, otherSession.remoteControlData))
      {
        return false;
      }
      if (!Equals(remoteControlDescription, otherSession.remoteControlDescription))
      {
        return false;
      }
      if (!Equals(audiogramData, otherSession.audiogramData))
      {
        return false;
      }
      if (!Equals(selectionData, otherSession.selectionData))
      {
        return false;
      }
      if (!Equals(selectionDescription, otherSession.selectionDescription))
      {
        return false;
      }
      if (!Equals(fittingData, otherSession.fittingData))
      {
        return false;
      }
      if (!Equals(fittingDescription, otherSession.fittingDescription))
      {
        return false;
      }
      if (!Equals(instrumentName, otherSession.instrumentName))
      {
        return false;
      }
      if (!Equals(instrumentSerialNumber, otherSession.instrumentSerialNumber))
      {
        return false;
      }
      if (!Equals(instrumentLoggingData, otherSession.InstrumentLoggingData))
      {
        return false;
      }
      if (!Equals(instrumentLoggingDescription, otherSession.instrumentLoggingDescription))
      {
        return false;
      }
      if (!Equals(AudibleContrastThreshold, otherSession.AudibleContrastThreshold))
      {
        return false;
      }
      return true;
    }

    #region Cloning 

    /// <summary>
    /// Explicit ICloneable implementation that returns the typed copy as object, so callers holding
    /// a Session get a Session back from Clone without a cast.
    /// </summary>
    object ICloneable.Clone()
    {
      return Clone();
    }

    /// <summary>
    /// Plain fields are copied by assignment; strings are immutable, so sharing them between the
    /// two sessions is harmless. Sided values are copied one side at a time into the new session's
    /// own containers, so changing the clone's sides leaves this session untouched.
    /// </summary>
    public Session Clone()
    {
      // The constructor gives the copy new Sideable containers, clears its dirty flags and sets
      // its creation date to now; every assignment below then overwrites the defaults it covers.
      Session session = new();
      // Make sure and keep all of this in sync
      session.id = id;
      session.clientId = clientId;
      session.isClientPrivateDirty = isClientPrivateDirty;
      session.isRemoteControlDirty = isRemoteControlDirty;
      session.clientPrivateId = clientPrivateId;
      session.remoteControlId = remoteControlId;
      session.clientPrivateCreationDate = clientPrivateCreationDate;
      session.remoteControlCreationDate = remoteControlCreationDate;
      session.clientPrivateData = clientPrivateData;
      session.clientPrivateDescription = clientPrivateDescription;
      session.remoteControlData = remoteControlData;
      session.remoteControlDescription = remoteControlDescription;
      session.remoteControlName = remoteControlName;
      session.remoteControlSerialNumber = remoteControlSerialNumber;
      session.ModuleId = ModuleId;
      session.ClientPrivateDataFormatVersion = ClientPrivateDataFormatVersion;
      session.RemoteControlDataFormatVersion = RemoteControlDataFormatVersion;
      session.AudibleContrastThreshold = AudibleContrastThreshold;
      // One pass per StrictSide fills every sided container; a sided field left out of this loop
      // keeps the copy's default on every side.
      foreach (StrictSide side in StrictSide.Sides)
      {
        session.isAudiogramDirty[side] = isAudiogramDirty[side];
        session.isSelectionDirty[side] = isSelectionDirty[side];
        session.isFittingDirty[side] = isFittingDirty[side];
        session.isInstrumentLoggingDirty[side] = isInstrumentLoggingDirty[side];
        session.audiogramId[side] = audiogramId[side];
        session.selectionId[side] = selectionId[side];
        session.fittingId[side] = fittingId[side];
        session.instrumentLoggingId[side] = instrumentLoggingId[side];
        session.audiogramCreationDate[side] = audiogramCreationDate[side];
        session.selectionCreationDate[side] = selectionCreationDate[side];
        session.fittingCreationDate[side] = fittingCreationDate[side];
        // Goes through the property rather than the field, but it reaches the same container, so
        // the copy is the same.
        session.InstrumentLoggingCreationDate[side] = InstrumentLoggingCreationDate[side];
        session.audiogramData[side] = audiogramData[side];
        session.selectionData[side] = selectionData[side];
        session.selectionDescription[side] = selectionDescription[side];
        session.fittingData[side] = fittingData[side];
        session.fittingDescription[side] = fittingDescription[side];
        session.instrumentName[side] = instrumentName[side];
        session.instrumentSerialNumber[side] = instrumentSerialNumber[side];
        session.instrumentLoggingData[side] = instrumentLoggingData[side];
        session.instrumentLoggingDescription[side] = instrumentLoggingDescription[side];
        session.audiogramModuleId[side] = audiogramModuleId[side];
        // The sided format versions have no backing fields, so they are copied through their
        // properties.
        session.AudiogramDataFormatVersion[side] = AudiogramDataFormatVersion[side];
        session.SelectionDataFormatVersion[side] = SelectionDataFormatVersion[side];
        session.FittingDataFormatVersion[side] = FittingDataFormatVersion[side];
        session.InstrumentLoggingDataFormatVersion[side] = InstrumentLoggingDataFormatVersion[side];
      }
      // Returns a separate Session; its Sideable containers are not shared with this one.
      return session;
    }
    #endregion
  }
}
