/*
 * Translates between the data-provider model and the Office-side objects used by the business
 * logic, in both directions. The data-provider model is the interfaces from the DataProvider
 * namespace: client summaries, sessions, data items, audiograms and ids. Ids cross the boundary as
 * strings that the injected IOasDataProviderFactory produces and parses, and the same factory
 * creates the new data-provider objects. That is why the conversions needing it are instance
 * methods, while plain field copies are static. Reading works outward: a provider summary or
 * session becomes an Office object, with nested devices, data items and audiograms converted piece
 * by piece. Writing works inward through ToSessionData(IFittingSession, ...), which changes the
 * fitting session's active session in place: first its audiogram, then the common and per-side
 * data items, then the summary and the fast view, skipping anything the change checks judge
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Its only state is the factory and the logger, both set in the constructor and not reassigned
  /// afterwards, so conversions on one instance do not affect each other.
  /// </summary>
  internal class OfficeConvert : ILoggable
  {
    #region Private Fields

    /// <summary>
    /// Serializes and parses the string ids of clients, users, sessions, data items and audiograms,
    /// and creates empty data-provider objects; every instance method below that touches ids or
    /// builds provider objects goes through it.
    /// </summary>
    private readonly IOasDataProviderFactory oasDataProviderFactory;

    #endregion Private Fields

    #region ILoggable Implementation

    /// <summary>
    /// Set only by the constructor; it receives the debug messages written when the session
    /// write-back finds a new data item or audiogram.
    /// </summary>
    public ILogging Logging { get; private set; }

    #endregion ILoggable Implementation

    #region Internal Constructors

    /// <summary>
    /// Stores both dependencies without checks; a null factory only shows up as a
    /// NullReferenceException in the first instance method that uses it.
    /// </summary>
    internal OfficeConvert(IOasDataProviderFactory oasDataProviderFactory, ILogging logging)
    {
      this.oasDataProviderFactory = oasDataProviderFactory;
      Logging = logging;
    }

    #endregion Internal Constructors

    #region Internal Methods

    /// <summary>
    /// Returns null when oasClientSummary is null, whatever the other arguments are. Otherwise the
    /// latest session, if present, is converted first, with its id serialized under officeClientId
    /// so that the session id points back to the same client. hasSessions is stored as given and
    /// not derived from that session, so a summary can say true while LatestSessionSummary is null.
    /// </summary>
    internal OfficeClientSummary ToClientSummary(
      OfficeClientId officeClientId,
      IClientSummary oasClientSummary,
      bool hasSessions)
    {
      OfficeSessionSummary officeSessionSummary = null;
      if (oasClientSummary != null && oasClientSummary.LatestSessionSummary != null)
      {
        officeSessionSummary = ToSessionSummary(
          ToSessionId(officeClientId, oasClientSummary.LatestSessionSummary.SessionId),
          oasClientSummary.LatestSessionSummary);
      }

      OfficeClientSummary officeClientSummary = null;
      if (oasClientSummary != null)
      {
        officeClientSummary = new OfficeClientSummary
        {
          BirthDate = oasClientSummary.BirthDate,
          FirstName = oasClientSummary.FirstName,
          LastName = oasClientSummary.LastName,
          ClientNumber = oasClientSummary.ClientNumber,
          ClientId = officeClientId,
          LatestSessionSummary = officeSessionSummary,
          HasFittingSessions = hasSessions,
        };
      }

      return officeClientSummary;
    }

    /// <summary>
    /// Same field copy as ToClientSummary for callers without session data: LatestSessionSummary is
    /// always null and HasFittingSessions always false, and no factory is needed, hence static.
    /// </summary>
    internal static OfficeClientSummary ToClientSummaryWithoutSessionInfo(
      OfficeClientId officeClientId,
      IClientSummary oasClientSummary)
    {
      if (oasClientSummary == null)
      {
        return null;
      }

      return new OfficeClientSummary
      {
        BirthDate = oasClientSummary.BirthDate,
        FirstName = oasClientSummary.FirstName,
        LastName = oasClientSummary.LastName,
        ClientNumber = oasClientSummary.ClientNumber,
        ClientId = officeClientId,
        LatestSessionSummary = null,
        HasFittingSessions = false,
      };
    }

    /// <summary>
    /// A null provider id gives null; otherwise the factory's serialized string is paired with the
    /// connection key, so the Office id records which connection it came from.
    /// </summary>
    internal OfficeClientId ToClientId(OfficeConnectionKey officeConnectionKey, IClientId clientId)
    {
      if (clientId == null)
      {
        return null;
      }

      string id = oasDataProviderFactory.SerializeClientId(clientId);
      return new OfficeClientId { Id = id, ConnectionKey = officeConnectionKey };
    }

    /// <summary>
    /// Reverse of the overload above: only Id is parsed, the connection key plays no part, and
    /// officeClientId must not be null.
    /// </summary>
    internal IClientId ToClientId(OfficeClientId officeClientId)
    {
      return oasDataProviderFactory.DeserializeClientId(officeClientId.Id);
    }

    /// <summary>
    /// Unlike ToClientId there is no null check; the provider id goes straight to the factory.
    /// </summary>
    internal OfficeUserId ToUserId(OfficeConnectionKey officeConnectionKey, IUserId userId)
    {
      string id = oasDataProviderFactory.SerializeUserId(userId);
      return new OfficeUserId { Id = id, ConnectionKey = officeConnectionKey };
    }

    internal IUserId ToUserId(OfficeUserId officeUserId)
    {
      return oasDataProviderFactory.DeserializeUserId(officeUserId.Id);
    }

    /// <summary>
    /// Requires a non-null oasUser; the user id is serialized under the given connection, and the
    /// other three fields are copied as they are.
    /// </summary>
    internal OfficeUser ToOfficeUser(OfficeConnectionKey connection, IUser oasUser)
    {
      return new OfficeUser
        {
          UserId = ToUserId(connection, oasUser.UserId),
          Name = oasUser.Name,
          ModuleId = oasUser.ModuleId,
          Data = oasUser.Data
        };
    }

    /// <summary>
    /// A null provider session id yields null rather than an id wrapping some string;
    /// ToClientSummary and ToErrorDetails pass possibly missing session ids through here.
    /// </summary>
    internal OfficeSessionId ToSessionId(OfficeClientId clientId, ISessionId oasSessionId)
    {
      OfficeSessionId officeSessionId = null;
      if (oasSessionId != null)
      {
        officeSessionId = new OfficeSessionId
          {
            Id = oasDataProviderFactory.SerializeSessionId(oasSessionId), 
            ClientId = clientId 
          };
      }
      return officeSessionId;
    }

    /// <summary>
    /// Parses only Id; the owning ClientId plays no part in the result.
    /// </summary>
    internal ISessionId ToSessionId(OfficeSessionId officeSessionId)
    {
      return oasDataProviderFactory.DeserializeSessionId(officeSessionId.Id);
    }

    /// <summary>
    /// Static because it only builds device summaries. Each side of SelectedInstruments is looked
    /// up by the data-provider side and passed through ToDeviceSummary, so a side with no
    /// instrument ends up null.
    /// </summary>
    internal static OfficeSessionSummary ToSessionSummary(OfficeSessionId officeSessionId, IDataProviderSessionSummary oaSessionSummary)
    {
      return new OfficeSessionSummary
        {
          CreationDate = oaSessionSummary.CreationDate,
          ModuleId = oaSessionSummary.ModuleId,
          Description = oaSessionSummary.Description,
          RemoteControlSummary = ToDeviceSummary(oaSessionSummary.RemoteControlSummary),
          SessionId = officeSessionId,
          SelectedInstruments = new Sideable<OfficeDeviceSummary>
            {
              Left = ToDeviceSummary(oaSessionSummary.SelectedInstruments[Galmeria.Office.DataProvider.StrictSide.Left]), 
              Right = ToDeviceSummary(oaSessionSummary.SelectedInstruments[Galmeria.Office.DataProvider.StrictSide.Right]) 
            }
        };
    }

    /// <summary>
    /// Writes the Office summary into the given provider summary in place and returns that same
    /// object. Description, CreationDate, ModuleId and RemoteControlSummary are always overwritten,
    /// so a null remote control in the Office summary clears it. A selected instrument is replaced
    /// only when the Office side holds one, so a null side leaves the existing instrument in place.
    /// </summary>
    internal IDataProviderSessionSummary ToSessionSummary(
      IDataProviderSessionSummary oasSessionSummary, 
      OfficeSessionSummary officeSessionSummary)
    {
      foreach (Galmeria.Office.DataProvider.StrictSide side in Galmeria.Office.DataProvider.StrictSide.Sides)
      {
        if (officeSessionSummary.SelectedInstruments != null
          && officeSessionSummary.SelectedInstruments.Value(ToSide(side)) != null)
        {
          oasSessionSummary.SelectedInstruments[side] =
            ToInstrumentSummary(officeSessionSummary.SelectedInstruments.Value(ToSide(side)));
        }
      }
      oasSessionSummary.Description = officeSessionSummary.Description;
      oasSessionSummary.CreationDate = officeSessionSummary.CreationDate;
      oasSessionSummary.ModuleId = officeSessionSummary.ModuleId;
      oasSessionSummary.RemoteControlSummary = ToExternalDeviceSummary(officeSessionSummary.RemoteControlSummary);

      return oasSessionSummary;
    }

    /// <summary>
    /// Copies name and serial number only; null in, null out.
    /// </summary>
    internal static OfficeDeviceSummary ToDeviceSummary(IInstrumentSummary oasDeviceSummary)
    {
      OfficeDeviceSummary returnValue = null;
      if (oasDeviceSummary != null)
      {
        returnValue = new OfficeDeviceSummary
        {
          Name = oasDeviceSummary.Name,
          SerialNumber = oasDeviceSummary.SerialNumber,
        };
      }
      return returnValue;
    }

    /// <summary>
    /// Null in, null out; otherwise a fresh object from the factory receives the name and serial
    /// number.
    /// </summary>
    internal IExternalDeviceSummary ToExternalDeviceSummary(OfficeDeviceSummary oasRemoteControlSummary)
    {
      if (oasRemoteControlSummary == null)
      {
        return null;
      }

      IExternalDeviceSummary deviceSummary = oasDataProviderFactory.CreateExternalDeviceSummary();
      deviceSummary.Name = oasRemoteControlSummary.Name;
      deviceSummary.SerialNumber = oasRemoteControlSummary.SerialNumber;
      return deviceSummary;
    }

    /// <summary>
    /// Same pattern as ToExternalDeviceSummary, but it produces the instrument summary used for one
    /// selected-instrument side.
    /// </summary>
    internal IInstrumentSummary ToInstrumentSummary(OfficeDeviceSummary deviceSummary)
    {
      if (deviceSummary == null)
      {
        return null;
      }

      IInstrumentSummary instrumentSummary = oasDataProviderFactory.CreateInstrumentSummary();
      instrumentSummary.Name = deviceSummary.Name;
      instrumentSummary.SerialNumber = deviceSummary.SerialNumber;
      return instrumentSummary;
    }

    /// <summary>
    /// Overload for the remote-control summary, with the same name and serial number copy and the
    /// same null handling.
    /// </summary>
    internal static OfficeDeviceSummary ToDeviceSummary(IExternalDeviceSummary oasDeviceSummary)
    {
      OfficeDeviceSummary returnValue = null;
      if (oasDeviceSummary != null)
      {
        returnValue = new OfficeDeviceSummary
        {
          Name = oasDeviceSummary.Name,
          SerialNumber = oasDeviceSummary.SerialNumber,
        };
      }
      return returnValue;
    }

    /// <summary>
    /// Maps by the data-provider side's OfficeSide value. Anything other than Left or Right throws
    /// ArgumentOutOfRangeException, so every side passed in, including each one yielded by
    /// StrictSide.Sides in the loops below, must be one of those two.
    /// </summary>
    internal static StrictSide ToSide(Galmeria.Office.DataProvider.StrictSide side)
    {
      switch (side.OfficeSide)
      {
        case OfficeSide.Left:
          return StrictSide.Left;
        case OfficeSide.Right:
          return StrictSide.Right;
        default:
          throw new ArgumentOutOfRangeException("side");
      }
    }

    /// <summary>
    /// Inverse of the overload above, from the Office StrictSide back to the data-provider side
    /// objects; again only Left and Right are accepted.
    /// </summary>
    internal static Galmeria.Office.DataProvider.StrictSide ToSide(StrictSide side)
    {
      switch (side)
      {
        case StrictSide.Left:
          return Galmeria.Office.DataProvider.StrictSide.Left;
        case StrictSide.Right:
          return Galmeria.Office.DataProvider.StrictSide.Right;
        default:
          throw new ArgumentOutOfRangeException("side");
      }
    }

    /// <summary>
    /// Builds the Office view of a stored session around a summary the caller has already
    /// converted. The data item groups come out as arrays, never null, because ToOfficeDataItems
    /// turns a null list into an empty one. The fast view data is copied with ToArray so the result
    /// holds its own array, and its format is matched by name.
    /// </summary>
    internal OfficeSessionData ToSessionData(
      OfficeSessionSummary sessionSummary, 
      ISessionData sessionData)
    {
      var officeSessionData = new OfficeSessionData
        {
          Summary = sessionSummary,
          AudiogramData = ToAudiogramData(sessionData.AudiogramData),
          CommonData = ToOfficeDataItems(sessionData.CommonData),
          FastView = sessionData?.FastView != null
                       ? new OfficeFastViewData
                       {
                         Data = sessionData.FastView.Data.ToArray(),
                         Format = ToOfficeFastViewFormat(sessionData.FastView.Format)
                       }
                       : null
        };
      // Each side's items are converted separately; an unsupported data item type on either side
      // throws from ToDataItemType and aborts the whole conversion.
      officeSessionData.Data = new Sideable<DataItem[]>
        {
          Left = ToOfficeDataItems(sessionData.Data.Left), 
          Right = ToOfficeDataItems(sessionData.Data.Right) 
        };

      return officeSessionData;
    }

    /// <summary>
    /// Applies an edited Office session to the fitting session's active session and returns that
    /// same active session. The audiogram goes first and the data items follow. An item is written
    /// only when IsNewDataItem reports a change; the stored item with the same DataId is removed
    /// before the new one is set, so it is replaced. A non-empty incoming list never deletes stored
    /// items of other types; only a null or empty list clears a whole group.
    /// </summary>
    internal ISessionData ToSessionData(IFittingSession fittingSession, OfficeSessionData officeSessionData)
    {
      ISessionData sessionData = SessionAudiogram(fittingSession, officeSessionData);
      
      if (officeSessionData.CommonData != null && officeSessionData.CommonData.Length > 0)
      {
        foreach (DataItem dataItem in officeSessionData.CommonData)
        {
          // The provider item is built before the change check because its DataId is needed for
          // RemoveItem, so the factory is called even for unchanged items.
          var oasDataItem = ToOasDataItem(dataItem);
          if (IsNewDataItem(sessionData, dataItem))
          {
            sessionData.RemoveItem(oasDataItem.DataId);
            sessionData.SetItem(oasDataItem);

            this.Log().Debug("New {0}", dataItem.DataType);
          }
        }
      }
      else
      {
        // A null or empty CommonData clears every stored common item, whereas a non-empty list
        // only adds or replaces.
        sessionData.ClearCommonData();
      }

      // A null Data leaves both sides untouched. A non-null Data with a null or empty side clears
      // that side. For example, Left holding two items and Right empty writes Left's changed items
      // and clears all of Right's data.
      if (officeSessionData.Data != null)
      {
        foreach (var side in Galmeria.Office.DataProvider.StrictSide.Sides)
        {
          if (officeSessionData.Data.Value(ToSide(side)) != null && officeSessionData.Data.Value(ToSide(side)).Length > 0)
          {
            foreach (DataItem dataItem in officeSessionData.Data.Value(ToSide(side)))
            {
              var oasDataItem = ToOasDataItem(dataItem);
              if (IsNewDataItem(ToSide(side), sessionData, dataItem))
              {
                sessionData.RemoveItem(side, oasDataItem.DataId);
                sessionData.SetItem(side, oasDataItem);

                this.Log().Debug("New {0} on {1} side", dataItem.DataType, side);
              }
            }
          }
          else
          {
            sessionData.ClearData(side);
          }
        }
      }

      // Updates the active session's own summary object in place, which is why the returned value
      // is not needed here.
      if (officeSessionData.Summary != null)
      {
        ToSessionSummary(sessionData.SessionSummary, officeSessionData.Summary);
      }

      // A null FastView keeps whatever fast view the session already has; this method never clears
      // it.
      if (officeSessionData.FastView != null)
      {
        sessionData.FastView = ToFastViewData(officeSessionData.FastView);
      }

      return sessionData;
    }

    /// <summary>
    /// The factory builds the provider fast view from the raw data and the format matched by name.
    /// </summary>
    private IOasFastViewData ToFastViewData(OfficeFastViewData data)
    {
      return oasDataProviderFactory.CreateFastViewData(data.Data, ToOasFastViewFormat(data.Format));
    }

    /// <summary>
    /// Matches the two format enums by member name through ToString and Enum.TryParse; a name the
    /// provider enum lacks gives Unknown. An undefined numeric value prints as digits, which
    /// TryParse also accepts, so such a value passes through as that number instead of Unknown.
    /// </summary>
    private static OasFastViewFormat ToOasFastViewFormat(OfficeFastViewFormat format)
    {
      OasFastViewFormat result;
      if (Enum.TryParse(format.ToString(), out result))
      {
        return result;
      }

      return OasFastViewFormat.Unknown;
    }

    /// <summary>
    /// Mirror of ToOasFastViewFormat, with the same name matching and the same Unknown fallback.
    /// </summary>
    private static OfficeFastViewFormat ToOfficeFastViewFormat(OasFastViewFormat format)
    {
      OfficeFastViewFormat result;
      if (Enum.TryParse(format.ToString(), out result))
      {
        return result;
      }

      return OfficeFastViewFormat.Unknown;
    }

    /// <summary>
    /// A null measurement yields null; the RECD and REUR spectra are each converted by ToSpectrum,
    /// which also passes nulls through.
    /// </summary>
    internal static OfficeRealEarMeasurement ToMeasurementData(IRealEarMeasurement remData)
    {
      if (remData == null)
      {
        return null;
      }

      return new OfficeRealEarMeasurement
        {
          CreationDate = remData.CreationDate,
          ModuleId = remData.ModuleId,
          RECD = ToSpectrum(remData.RECD),
          REUR = ToSpectrum(remData.REUR),
        };
    }

    /// <summary>
    /// Copies each array element by element into new arrays, so the Office spectrum shares no array
    /// with the provider object. A null Frequencies or Values stays null independently: three
    /// frequencies and null values give a three-element Frequencies and a null Values.
    /// </summary>
    internal static Spectrum ToSpectrum(ISpectrum spectrum)
    {
      if (spectrum == null)
      {
        return null;
      }

      double[] resultFrequencies = null;
      if (spectrum.Frequencies != null)
      {
        resultFrequencies = new double[spectrum.Frequencies.Length];
        for (int i = 0; i < spectrum.Frequencies.Length; i++)
        {
          resultFrequencies[i] = spectrum.Frequencies[i];
        }
      }

      double[] resultValues = null;
      if (spectrum.Values != null)
      {
        resultValues = new double[spectrum.Values.Length];
        for (int i = 0; i < spectrum.Values.Length; i++)
        {
          resultValues[i] = spectrum.Values[i];
        }
      }

      return new Spectrum
      {
        Frequencies = resultFrequencies,
        Values = resultValues,
      };
    }

    /// <summary>
    /// Returns null when either the wrapper or its MeasurementData is missing, so callers see both
    /// cases alike; a present wrapper yields both sides, and either side may be null.
    /// </summary>
    internal static OfficeRemData ToRemData(IRemData remData)
    {
      if (remData == null || remData.MeasurementData == null)
      {
        return null;
      }

      return new OfficeRemData
        {
          MeasurementData = new Sideable<OfficeRealEarMeasurement>
            {
              Left = ToMeasurementData(remData.MeasurementData.Left), 
              Right = ToMeasurementData(remData.MeasurementData.Right) 
            },
        };
    }

    /// <summary>
    /// Id is the factory's serialization of the whole provider item. IsNewDataItem later compares
    /// it with the stored item's serialization to tell whether an edit refers to that same item.
    /// DataType goes through ToDataItemType, which throws for ids outside the seven it supports.
    /// </summary>
    internal DataItem ToOfficeDataItem(IDataProviderItem oasDataItem)
    {
      return new DataItem
        {
          CreationDate = oasDataItem.CreationDate,
          Data = oasDataItem.Data,
          DataFormatVersion = oasDataItem.DataFormatVersion,
          DataType = ToDataItemType(oasDataItem.DataId),
          Description = oasDataItem.Description,
          Id = oasDataProviderFactory.SerializeDataItemId(oasDataItem)
        };
    }

    /// <summary>
    /// Only type, data, format version and description reach the factory; the Office item's
    /// CreationDate and Id are not passed on, so the new provider item gets whatever the factory
    /// assigns.
    /// </summary>
    internal IDataProviderItem ToOasDataItem(DataItem officeDataItem)
    {
      DataItemId dataItemId = ToDataItemType(officeDataItem.DataType);

      return oasDataProviderFactory.CreateDataItem(
        dataItemId, officeDataItem.Data, officeDataItem.DataFormatVersion, officeDataItem.Description);
    }

    /// <summary>
    /// A null source gives an empty array, never null; a single unsupported DataId anywhere in the
    /// list throws for the whole list.
    /// </summary>
    internal DataItem[] ToOfficeDataItems(IEnumerable<IDataProviderItem> oasDataItems)
    {
      var items = new List<DataItem>();
      if (oasDataItems != null)
      {
        items.AddRange(
          from item in oasDataItems
            select ToOfficeDataItem(item));
      }

      return items.ToArray();
    }

    /// <summary>
    /// Same contract in the opposite direction: a null source gives an empty array.
    /// </summary>
    internal IDataProviderItem[] ToOasDataItems(IEnumerable<DataItem> dataItems)
    {
      var items = new List<IDataProviderItem>();
      if (dataItems != null)
      {
        items.AddRange(
          from item in dataItems 
          select ToOasDataItem(item));
      }

      return items.ToArray();
    }

    /// <summary>
    /// Requires a non-null oasClientData. The nested summary gets Index 0 and no latest session,
    /// and ClientId and HasFittingSessions are not set, so callers that need them must fill them
    /// in.
    /// </summary>
    internal static OfficeClientData ToClientData(IClientData oasClientData)
    {
      return new OfficeClientData
        {
          Address1 = oasClientData.Address1, 
          Address2 = oasClientData.Address2, 
          Address3 = oasClientData.Address3, 
          ModificationDate = oasClientData.ModificationDate, 
          CellPhone = oasClientData.CellPhone, 
          CreationDate = oasClientData.CreationDate, 
          WorkPhone = oasClientData.WorkPhone, 
          ZipCode = oasClientData.ZipCode, 
          Comment = oasClientData.Comment, 
          Data = oasClientData.Data, 
          Email = oasClientData.Email, 
          Fax = oasClientData.Fax, 
          Gender = oasClientData.Gender, 
          City = oasClientData.City, 
          HomePhone = oasClientData.HomePhone, 
          Insurance1 = oasClientData.Insurance1, 
          Insurance1Number = oasClientData.Insurance1Number, 
          Insurance2 = oasClientData.Insurance2, 
          Insurance2Number = oasClientData.Insurance2Number, 
          Physician = oasClientData.Physician, 
          Referral = oasClientData.Referral, 
          SocialSecurity = oasClientData.SocialSecurity, 
          State = oasClientData.State, 
          Title = oasClientData.Title, 
          Summary = new OfficeClientSummary
            {
              BirthDate = oasClientData.BirthDate,
              ClientNumber = oasClientData.ClientNumber,
              FirstName = oasClientData.FirstName,
              Index = 0,
              LastName = oasClientData.LastName,
              LatestSessionSummary = null
            }
        };
    }

    /// <summary>
    /// Applies the Office fields to the object returned by oasClientData.Clone() and returns that
    /// object. Fields not assigned here, such as ClientNumber and CreationDate, keep whatever Clone
    /// returned. officeClientData.Summary must be non-null because the name and birth date come
    /// from it.
    /// </summary>
    internal static IClientData ToClientData(OfficeClientData officeClientData, IClientData oasClientData)
    {
      IClientData item = oasClientData.Clone();
      item.Address1 = officeClientData.Address1;
      item.Address2 = officeClientData.Address2;
      item.Address3 = officeClientData.Address3;
      item.CellPhone = officeClientData.CellPhone;
      item.City = officeClientData.City;
      item.Comment = officeClientData.Comment;
      item.Data = officeClientData.Data;
      item.Email = officeClientData.Email;
      item.Fax = officeClientData.Fax;
      item.Gender = officeClientData.Gender;
      item.HomePhone = officeClientData.HomePhone;
      item.Insurance1 = officeClientData.Insurance1;
      item.Insurance1Number = officeClientData.Insurance1Number;
      item.Insurance2 = officeClientData.Insurance2;
      item.Insurance2Number = officeClientData.Insurance2Number;
      item.ModificationDate = officeClientData.ModificationDate;
      item.Physician = officeClientData.Physician;
      item.Referral = officeClientData.Referral;
      item.SocialSecurity = officeClientData.SocialSecurity;
      item.State = officeClientData.State;
      item.BirthDate = officeClientData.Summary.BirthDate;
      item.FirstName = officeClientData.Summary.FirstName;
      item.LastName = officeClientData.Summary.LastName;
      item.Title = officeClientData.Title;
      item.WorkPhone = officeClientData.WorkPhone;
      item.ZipCode = officeClientData.ZipCode;
      return item;
    }

    /// <summary>
    /// Null gives null. A side is filled only when the provider audiogram has it, so a missing side
    /// stays empty in the Office Sideable. Each present side converts its AC, BC and UCL curves
    /// through the static ToAudiogram, and the AC transducer becomes AudiometryData.
    /// </summary>
    internal OfficeAudiogramData ToAudiogramData(IAudiogramData oasAudiogramData)
    {
      OfficeAudiogramData officeAudiogramData = null;
      if (oasAudiogramData != null)
      {
        officeAudiogramData = new OfficeAudiogramData
          {
            CreationDate = oasAudiogramData.CreationDate, 
            ModuleId = oasAudiogramData.ModuleId, 
            Id = oasDataProviderFactory.SerializeAudiogramDataId(oasAudiogramData),
            Audiogram = new Sideable<OfficeAudiogramSet>(),
            AudibleContrastThreshold = oasAudiogramData.AudibleContrastThreshold,
          };

        foreach (Galmeria.Office.DataProvider.StrictSide side in Galmeria.Office.DataProvider.StrictSide.Sides)
        {
          if (oasAudiogramData.Audiogram.HasSide(side))
          {
            IAudiograms oasAudiograms = oasAudiogramData.Audiogram[side];
            var audiograms = new OfficeAudiogramSet
              {
                ACAudiogram = ToAudiogram(oasAudiograms.AC),
                BCAudiogram = ToAudiogram(oasAudiograms.BC),
                UCLAudiogram = ToAudiogram(oasAudiograms.UCL),
                AudiometryData = ToAudiometryData(oasAudiograms.ACTransducer),
              };
            officeAudiogramData.Audiogram.Assign(ToSide(side), audiograms);
          }
        }

        officeAudiogramData.ModuleId = oasAudiogramData.ModuleId; 
      }

      return officeAudiogramData;
    }

    /// <summary>
    /// Maps the eleven listed transducer values one to one; any other value becomes Unknown instead
    /// of throwing.
    /// </summary>
    internal static OfficeAudiometryData ToAudiometryData(AudiometryData oasAudiometryData)
    {
      switch (oasAudiometryData)
      {
        case AudiometryData.Headphones:
          return OfficeAudiometryData.Headphones;
        case AudiometryData.InsertEarphones:
          return OfficeAudiometryData.InsertEarphones;
        case AudiometryData.InsertEarphonesOwnMould:
          return OfficeAudiometryData.InsertEarphonesOwnMould;
        case AudiometryData.FreeField:
          return OfficeAudiometryData.FreeField;
        case AudiometryData.ToneBurstABR:
          return OfficeAudiometryData.ToneBurstABR;
        case AudiometryData.ABRHeadphoneseHL:
          return OfficeAudiometryData.ABRHeadphoneseHL;
        case AudiometryData.ABRHeadphonesnHL:
          return OfficeAudiometryData.ABRHeadphonesnHL;
        case AudiometryData.ABRInsertEarphonesFoamtipeHL:
          return OfficeAudiometryData.ABRInsertEarphonesFoamtipeHL;
        case AudiometryData.ABRInsertEarphonesEarmouldeHL:
          return OfficeAudiometryData.ABRInsertEarphonesEarmouldeHL;
        case AudiometryData.ABRInsertEarphonesEarmouldnHL:
          return OfficeAudiometryData.ABRInsertEarphonesEarmouldnHL;
        case AudiometryData.InteracousticEclipseAssr:
          return OfficeAudiometryData.InteracousticEclipseAssr;
        default:
          return OfficeAudiometryData.Unknown;
      }
    }

    /// <summary>
    /// Always returns a new object from the factory; if the input or its Audiogram is null, that
    /// object comes back with no fields set here. The Id string is parsed back with the factory.
    /// Each side the Office audiogram holds gets a fresh audiogram set with AC, BC and UCL, and a
    /// missing curve becomes null through ToAudiogram.
    /// </summary>
    internal IAudiogramData ToAudiogramData(OfficeAudiogramData officeAudiogramData)
    {
      IAudiogramData oasAudiogramData = oasDataProviderFactory.CreateAudiogramData();
      if (officeAudiogramData != null && officeAudiogramData.Audiogram != null)
      {
        oasAudiogramData.CreationDate = officeAudiogramData.CreationDate;
        oasAudiogramData.ModuleId = officeAudiogramData.ModuleId;
        oasAudiogramData.Id = oasDataProviderFactory.DeserializeAudiogramDataId(officeAudiogramData.Id);
        oasAudiogramData.AudibleContrastThreshold = officeAudiogramData.AudibleContrastThreshold;

        foreach (StrictSide side in officeAudiogramData.Audiogram.StrictSides())
        {
          if (officeAudiogramData.Audiogram.HasSide(side))
          {
            oasAudiogramData.Audiogram[ToSide(side)] = oasDataProviderFactory.CreateAudiograms();
            oasAudiogramData.Audiogram[ToSide(side)].AC = ToAudiogram(officeAudiogramData.Audiogram.Value(side).ACAudiogram);
            oasAudiogramData.Audiogram[ToSide(side)].BC = ToAudiogram(officeAudiogramData.Audiogram.Value(side).BCAudiogram);
            oasAudiogramData.Audiogram[ToSide(side)].UCL = ToAudiogram(officeAudiogramData.Audiogram.Value(side).UCLAudiogram);
          }
        }
      }

      return oasAudiogramData;
    }

    /// <summary>
    /// The eleven listed statuses map one to one onto the same-named Office values; any other value
    /// gives Unknown.
    /// </summary>
    internal static OfficeConnectionStatus ToOfficeConnectionStatus(OasConnectionStatus connectionStatus)
    {
      switch (connectionStatus)
      {
        case OasConnectionStatus.ModuleNotConnect:
          return OfficeConnectionStatus.ModuleNotConnect;
        case OasConnectionStatus.ModuleConnected:
          return OfficeConnectionStatus.ModuleConnected;
        case OasConnectionStatus.InvalidConnectionKey:
          return OfficeConnectionStatus.InvalidConnectionKey;
        case OasConnectionStatus.OtherModulesAlreadyRunning:
          return OfficeConnectionStatus.OtherModulesAlreadyRunning;
        case OasConnectionStatus.ModuleNotRegistered:
          return OfficeConnectionStatus.ModuleNotRegistered;
        case OasConnectionStatus.ModuleCategoryDoesNotExist:
          return OfficeConnectionStatus.ModuleCategoryDoesNotExist;
        case OasConnectionStatus.ModuleAlreadyRunning:
          return OfficeConnectionStatus.ModuleAlreadyRunning;
        case OasConnectionStatus.NoNoahClientSelected:
          return OfficeConnectionStatus.NoNoahClientSelected;
        case OasConnectionStatus.DataProviderNotSupported:
          return OfficeConnectionStatus.DataProviderNotSupported;
        case OasConnectionStatus.SqlServerTimeout:
          return OfficeConnectionStatus.SqlServerTimeout;
        case OasConnectionStatus.DatabaseDoesNotExist:
          return OfficeConnectionStatus.DatabaseDoesNotExist;
        default:
          return OfficeConnectionStatus.Unknown;
      }
    }

    /// <summary>
    /// Null input gives an empty array. Each error's session id is serialized under clientId, and a
    /// null provider session id stays null through ToSessionId.
    /// </summary>
    public OfficeMigratorErrorDetails[] ToErrorDetails(
      OfficeClientId clientId, 
      IEnumerable<OasMigratorErrorDetails> oasErrorDetails)
    {
      var errorDetails = new List<OfficeMigratorErrorDetails>();
      if (oasErrorDetails != null)
      {
        errorDetails.AddRange(
          from detail in oasErrorDetails
          select new OfficeMigratorErrorDetails
                 {
                   ErrorMessage = detail.ErrorMessage, 
                   SessionId = ToSessionId(clientId, detail.SessionId), 
                   SessionDate = detail.SessionDate, 
                   ErrorType = ToMigratorErrorType(detail.ErrorType)
                 });
      }

      return errorDetails.ToArray();
    }

    /// <summary>
    /// The six listed error types carry over by name; anything else becomes Unknown.
    /// </summary>
    public OfficeMigratorErrorType ToMigratorErrorType(OasMigratorErrorType errorType)
    {
      switch (errorType)
      {
        case OasMigratorErrorType.UnsupportedModuleId:
          return OfficeMigratorErrorType.UnsupportedModuleId;
        case OasMigratorErrorType.UnsupportedActionId:
          return OfficeMigratorErrorType.UnsupportedActionId;
        case OasMigratorErrorType.MissingSelectionAction:
          return OfficeMigratorErrorType.MissingSelectionAction;
        case OasMigratorErrorType.MissingFittingAction:
          return OfficeMigratorErrorType.MissingFittingAction;
        case OasMigratorErrorType.InvalidSession:
          return OfficeMigratorErrorType.InvalidSession;
        case OasMigratorErrorType.SessionsFromOtherManufacturer:
          return OfficeMigratorErrorType.SessionsFromOtherManufacturer;
        default:
          return OfficeMigratorErrorType.Unknown;
      }
    }

    /// <summary>
    /// Requires a non-null key; ApplicationGuid becomes ConnectionData, and the status is mapped
    /// with the Unknown fallback of ToOfficeConnectionStatus.
    /// </summary>
    public OfficeConnectionKey ToOfficeConnectionKey(ConnectionKey connectionKey)
    {
      return new OfficeConnectionKey
        {
          ConnectionData = connectionKey.ApplicationGuid, 
          ModuleId = connectionKey.ModuleId,
          ConnectionStatus = ToOfficeConnectionStatus(connectionKey.OasConnectionStatus),
        };
    }

    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// Works on fittingSession.ActiveSession and returns it. A null Office audiogram removes the
    /// session's audiogram. A new audiogram is loaded from the fitting session by its stored id
    /// when the Office Id is set and parses to a value above -1; otherwise it is rebuilt from the
    /// Office data. IsNewAudiogram nulls the Id when the contents differ, which sends such edits
    /// into the rebuild branch.
    /// </summary>
    private ISessionData SessionAudiogram(IFittingSession fittingSession, OfficeSessionData officeSessionData)
    {
      ISessionData sessionData = fittingSession.ActiveSession;
      if (officeSessionData.AudiogramData != null)
      {
        if (IsNewAudiogram(sessionData.AudiogramData, officeSessionData.AudiogramData))
        {
          int audiogramDataId = oasDataProviderFactory.DeserializeAudiogramDataId(officeSessionData.AudiogramData.Id);
          // Both conditions must hold: a null Id always takes the rebuild path, whatever number
          // the parse returned.
          if (officeSessionData.AudiogramData.Id != null && audiogramDataId > -1)
          {
            sessionData.AudiogramData = fittingSession.GetAudiogram(audiogramDataId);
          }
          else
          {
            sessionData.AudiogramData = ToAudiogramData(officeSessionData.AudiogramData);
          }

          // The message depends only on whether CommonData is null; the audiogram is handled the
          // same way in both cases.
          this.Log().Debug(
            officeSessionData.CommonData == null ? "New Audiogram" : "New Audiogram in session");
        }
      }
      else
      {
        sessionData.AudiogramData = null;
      }

      return sessionData;
    }

    /// <summary>
    /// Requires a non-null audiogram with non-null Frequencies, Values and AudiogramInformation.
    /// Both arrays are copied element by element. A tag is produced only for a frequency that
    /// appears exactly as a key in AudiogramInformation, so the tag array can be shorter than the
    /// frequency array: frequencies 250 and 500 with information only for 500 give a single tag at
    /// 500.
    /// </summary>
    private static OfficeAudiogram ToAudiogram(IAudiogram oasAudiogram)
    {
      var officeAudiogram = new OfficeAudiogram
        {
          Frequencies = new double[oasAudiogram.Frequencies.Length],
          Values = new double[oasAudiogram.Values.Length], 
          MeasurementPointTags = new OfficeMeasurementPointTag[oasAudiogram.AudiogramInformation.Count]
        };

      for (int i = 0; i < officeAudiogram.Frequencies.Length; i++)
      {
        officeAudiogram.Frequencies[i] = oasAudiogram.Frequencies[i];
      }

      for (int i = 0; i < officeAudiogram.Values.Length; i++)
      {
        officeAudiogram.Values[i] = oasAudiogram.Values[i];
      }

      var measurementPointTags = new List<OfficeMeasurementPointTag>();
      // Walks the frequencies rather than the information map, so keys with no matching frequency
      // are dropped and the tags come out in frequency-array order.
      for (int i = 0; i < officeAudiogram.Frequencies.Length; i++)
      {
        if (oasAudiogram.AudiogramInformation.ContainsKey(officeAudiogram.Frequencies[i]))
        {
          AudiogramStatus audiogramStatus = oasAudiogram.AudiogramInformation[officeAudiogram.Frequencies[i]];
          // The status is translated through StatusToTag; a status missing from that map throws
          // KeyNotFoundException.
          var newTag = new OfficeMeasurementPointTag { Frequency = oasAudiogram.Frequencies[i], MeasurementTag = ToAudiogramStatus(audiogramStatus) };
          measurementPointTags.Add(newTag);
        }
      }

      officeAudiogram.MeasurementPointTags = measurementPointTags.ToArray();
      return officeAudiogram;
    }

    /// <summary>
    /// Null gives null. Each frequency is paired with the value at the same index, so Values must
    /// be at least as long as Frequencies. A tag matches when its frequency lies within 0.1 of the
    /// point, and the first match wins: a point at 1000 takes a tag at 1000.05 but not one at
    /// 1000.2. Matched points are inserted with their status. Unmatched ones go through the
    /// two-argument ISpectrum Insert with no status, which requires the factory's audiogram to
    /// implement ISpectrum.
    /// </summary>
    private IAudiogram ToAudiogram(OfficeAudiogram officeAudiogram)
    {
      if (officeAudiogram == null)
      {
        return null;
      }

      IAudiogram oasAudiogram = oasDataProviderFactory.CreateAudiogram();
      for (int i = 0; i < officeAudiogram.Frequencies.Length; i++)
      {
        OfficeMeasurementPointTag tag = null;
        if (officeAudiogram.MeasurementPointTags != null)
        {
          tag =
            officeAudiogram.MeasurementPointTags.FirstOrDefault(
              m => Math.Abs(m.Frequency - officeAudiogram.Frequencies[i]) < .1);
        }

        if (tag != null)
        {
          oasAudiogram.Insert(officeAudiogram.Frequencies[i], officeAudiogram.Values[i], ToAudiogramStatus(tag.MeasurementTag));
        }
        else
        {
          ((ISpectrum)oasAudiogram).Insert(officeAudiogram.Frequencies[i], officeAudiogram.Values[i]);
        }
      }

      return oasAudiogram;
    }

    /// <summary>
    /// Each status maps to its own tag, and TagToStatus holds these pairs reversed. Three tags
    /// there, Unmasked, UnmaskedNoResponse and UnmaskedUnmeasurable, share statuses with NoStatus,
    /// NoResponse and NotMeasurable. Converted to a status and back through this map, they
    /// therefore come out as those three tags.
    /// </summary>
    private static readonly Dictionary<AudiogramStatus, OfficeAudiogramMeasurementTag> StatusToTag = new Dictionary
      <AudiogramStatus, OfficeAudiogramMeasurementTag>
        {
          { AudiogramStatus.MaskedNoStatus, OfficeAudiogramMeasurementTag.Masked },
          { AudiogramStatus.MaskedNotMeasurable, OfficeAudiogramMeasurementTag.MaskedUnmeasurable },
          { AudiogramStatus.MaskedNoResponse, OfficeAudiogramMeasurementTag.MaskedNoResponse },
          { AudiogramStatus.NoResponse, OfficeAudiogramMeasurementTag.NoResponse },
          { AudiogramStatus.NotMeasurable, OfficeAudiogramMeasurementTag.NotMeasurable },
          { AudiogramStatus.NoStatus, OfficeAudiogramMeasurementTag.NoStatus },
          { AudiogramStatus.Unknown, OfficeAudiogramMeasurementTag.Unknown },
          { AudiogramStatus.AlwaysResponse, OfficeAudiogramMeasurementTag.AlwaysResponse },
          { AudiogramStatus.CouldNotTest, OfficeAudiogramMeasurementTag.CouldNotTest },
          { AudiogramStatus.DidNotTest, OfficeAudiogramMeasurementTag.DidNotTest },
        };
    /// <summary>
    /// The inverse of StatusToTag, so tags survive the round trip; the audiogram screen's unmasked tags give the statuses
    /// they stand for.
    /// </summary>
    private static readonly Dictionary<OfficeAudiogramMeasurementTag, AudiogramStatus> TagToStatus = new Dictionary
      <OfficeAudiogramMeasurementTag, AudiogramStatus>
        {
          { OfficeAudiogramMeasurementTag.Unmasked, AudiogramStatus.NoStatus },
          { OfficeAudiogramMeasurementTag.UnmaskedNoResponse, AudiogramStatus.NoResponse },
          { OfficeAudiogramMeasurementTag.UnmaskedUnmeasurable, AudiogramStatus.NotMeasurable },
          { OfficeAudiogramMeasurementTag.Masked, AudiogramStatus.MaskedNoStatus },
          { OfficeAudiogramMeasurementTag.MaskedUnmeasurable, AudiogramStatus.MaskedNotMeasurable },
          { OfficeAudiogramMeasurementTag.MaskedNoResponse, AudiogramStatus.MaskedNoResponse },
          { OfficeAudiogramMeasurementTag.NoResponse, AudiogramStatus.NoResponse },
          { OfficeAudiogramMeasurementTag.NotMeasurable, AudiogramStatus.NotMeasurable },
          { OfficeAudiogramMeasurementTag.NoStatus, AudiogramStatus.NoStatus },
          { OfficeAudiogramMeasurementTag.Unknown, AudiogramStatus.Unknown },
          { OfficeAudiogramMeasurementTag.AlwaysResponse, AudiogramStatus.AlwaysResponse },
          { OfficeAudiogramMeasurementTag.CouldNotTest, AudiogramStatus.CouldNotTest },
          { OfficeAudiogramMeasurementTag.DidNotTest, AudiogramStatus.DidNotTest },
        };

    /// <summary>
    /// Named for the status but returns the Office tag; a status outside StatusToTag throws
    /// KeyNotFoundException.
    /// </summary>
    private static OfficeAudiogramMeasurementTag ToAudiogramStatus(AudiogramStatus audiogramStatus)
    {
      return StatusToTag[audiogramStatus];
    }

    /// <summary>
    /// Reverse lookup through TagToStatus; an unlisted tag throws KeyNotFoundException.
    /// </summary>
    private static Galmeria.Office.DataProvider.AudiogramStatus ToAudiogramStatus(OfficeAudiogramMeasurementTag officeAudiogramStatus)
    {
      return TagToStatus[officeAudiogramStatus];
    }

    /// <summary>
    /// The seven supported types map one to one, with RealEarMeasurement stored under
    /// InSituRECDMeasurement. Any other type throws ArgumentException, which aborts the write-back
    /// of a session holding such an item.
    /// </summary>
    private static DataItemId ToDataItemType(DataItemType dataItemType)
    {
      switch (dataItemType)
      {
        case DataItemType.ClientProfile:
          return DataItemId.ClientProfile;
        case DataItemType.DataLogging:
          return DataItemId.DataLogging;
        case DataItemType.FittingData:
          return DataItemId.FittingData;
        case DataItemType.RealEarMeasurement:
          return DataItemId.InSituRECDMeasurement;
        case DataItemType.MeasurementData:
          return DataItemId.MeasurementData;
        case DataItemType.RemoteControl:
          return DataItemId.RemoteControl;
        case DataItemType.SelectionData:
          return DataItemId.SelectionData;
        default:
          throw new ArgumentException("dataItemType not supported", "dataItemType");
      }
    }

    /// <summary>
    /// Inverse mapping, so an InSituRECDMeasurement item reads back as RealEarMeasurement;
    /// unsupported ids throw rather than falling back to a default.
    /// </summary>
    private static DataItemType ToDataItemType(DataItemId dataItemId)
    {
      switch (dataItemId)
      {
        case DataItemId.ClientProfile:
          return DataItemType.ClientProfile;
        case DataItemId.DataLogging:
          return DataItemType.DataLogging;
        case DataItemId.FittingData:
          return DataItemType.FittingData;
        case DataItemId.InSituRECDMeasurement:
          return DataItemType.RealEarMeasurement;
        case DataItemId.MeasurementData:
          return DataItemType.MeasurementData;
        case DataItemId.RemoteControl:
          return DataItemType.RemoteControl;
        case DataItemId.SelectionData:
          return DataItemType.SelectionData;
        default:
          throw new ArgumentException("dataItemId not supported", "dataItemId");
      }
    }

    /// <summary>
    /// Per-side change check. An item counts as unchanged only when all of these hold: it has an
    /// Id; the side already holds an item of the same type; that item's serialized id equals the
    /// Office Id; and both data strings match after removing carriage returns, trimming outer
    /// whitespace and ignoring case. For example, stored ABC followed by a carriage return and line
    /// feed matches incoming abc followed by a line feed, so nothing is written. An empty Id always
    /// counts as new.
    /// </summary>
    private bool IsNewDataItem(StrictSide side, ISessionData newSessionData, DataItem officeDataItem)
    {
      bool result = true;
      if (!string.IsNullOrEmpty(officeDataItem.Id))
      {
        IDataProviderItem oldDataItem = newSessionData.GetItem(ToSide(side), ToDataItemType(officeDataItem.DataType));
        if (oldDataItem != null)
        {
          if (oasDataProviderFactory.SerializeDataItemId(oldDataItem) == officeDataItem.Id)
          {
            string oldData = oldDataItem.Data;
            string newData = officeDataItem.Data;
            string oldDataWithoutSpace =
              oldData.Replace("\r", "").Trim();
            newData = newData.Replace("\r", "").Trim();
            if(String.Compare(oldDataWithoutSpace, newData, true, CultureInfo.InvariantCulture) == 0)
            {
              result = false;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Same test as the per-side overload, but against the session's common items.
    /// </summary>
    private bool IsNewDataItem(ISessionData newSessionData, DataItem officeDataItem)
    {
      bool result = true;
      if (!string.IsNullOrEmpty(officeDataItem.Id))
      {
        IDataProviderItem oldDataItem = newSessionData.GetItem(ToDataItemType(officeDataItem.DataType));
        if (oldDataItem != null)
        {
          if (oasDataProviderFactory.SerializeDataItemId(oldDataItem) == officeDataItem.Id)
          {
            string oldData = oldDataItem.Data;
            string newData = officeDataItem.Data;
            string oldDataWithoutSpace =
              oldData.Replace("\r", "").Trim();
            newData = newData.Replace("\r", "").Trim();
            if (String.Compare(oldDataWithoutSpace, newData, true, CultureInfo.InvariantCulture) == 0)
            {
              result = false;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns true at once when there is no current audiogram, the Office Id is empty, or the Id
    /// differs from the current audiogram's serialized id. In those cases the Id is left as it is,
    /// so a differing but valid Id makes SessionAudiogram load that stored audiogram. When the ids
    /// agree, the Office data is converted and compared side by side. A side present on only one of
    /// them, or a side whose audiogram sets are not Equal, marks it new and clears the Office Id,
    /// and that write to the caller's object forces SessionAudiogram to rebuild from the Office
    /// data instead of reloading.
    /// </summary>
    private bool IsNewAudiogram(IAudiogramData currentAudiogramData, OfficeAudiogramData newOfficeAudiogramData)
    {
      if (currentAudiogramData == null)
      {
        return true;
      }

      if (string.IsNullOrEmpty(newOfficeAudiogramData.Id))
      {
        return true;
      }

      if (oasDataProviderFactory.SerializeAudiogramDataId(currentAudiogramData) != newOfficeAudiogramData.Id)
      {
        return true;
      }

      bool isNewAudiogram = false;
      IAudiogramData convertedAudiogramData = ToAudiogramData(newOfficeAudiogramData);

      foreach (Galmeria.Office.DataProvider.StrictSide side in Galmeria.Office.DataProvider.StrictSide.Sides)
      {
        if (convertedAudiogramData.Audiogram.HasSide(side) && !currentAudiogramData.Audiogram.HasSide(side) ||
            !convertedAudiogramData.Audiogram.HasSide(side) && currentAudiogramData.Audiogram.HasSide(side))
        {
          isNewAudiogram = true;

          // force write to database
          newOfficeAudiogramData.Id = null;
          break;
        }

        if (convertedAudiogramData.Audiogram.HasSide(side) && currentAudiogramData.Audiogram.HasSide(side) &&
            !convertedAudiogramData.Audiogram[side].Equals(currentAudiogramData.Audiogram[side]))
        {
          isNewAudiogram = true;

          // force write to database
          newOfficeAudiogramData.Id = null;
          break;
        }
      }

      return isNewAudiogram;
    }

    #endregion Private Methods

    /// <summary>
    /// Static mapping from the Office provider choice to the data-provider id; the five listed
    /// values map by name, and any other value throws ArgumentOutOfRangeException carrying that
    /// value.
    /// </summary>
    public static Galmeria.Office.DataProvider.DataProviderId Convert(OfficeId provider)
    {
      switch (provider)
      {
        case OfficeId.Mock:
          return DataProviderId.Mock;
        case OfficeId.Nhax:
          return DataProviderId.Nhax;
        case OfficeId.Noah3:
          return DataProviderId.Noah3;
        case OfficeId.Noah4:
          return DataProviderId.Noah4;
        case OfficeId.Standalone:
          return DataProviderId.Standalone;
        default:
          throw new ArgumentOutOfRangeException("provider", provider, null);
      }
    }
  }
}
