/*
 * Extension and static helpers that copy a SessionData into an ISession record.
 * PrepareStandaloneSession drives this in a fixed order: instrument names and serials per side,
 * then audiograms, then the side-less client profile, then every per-side item, and finally it
 * resets the remote-control fields. The UpdateStandaloneSession overloads decide per item whether
 * to clear, mark dirty or keep stored ids. RetrieveId reads those ids back for the same data ids.
 * ToXmlString and CreateAudiogram convert one side's audiograms to and from XML, and
 * CreateAudiogram resets out-of-range status values on the way in.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Galmeria.Office.DataProvider;
using Galmeria.Office.Standalone;

namespace Galmeria.Office.StandaloneDataAccessor
{
	internal static class StandaloneToolbox
	{
		#region Public fields

		/// <summary>
		/// Side-less items; these two ids are exactly the ones that the two-argument RetrieveId and
		/// UpdateStandaloneSession accept.
		/// </summary>
		public static readonly DataItemId[] CommonDataIds = {
			DataItemId.ClientProfile,
			DataItemId.RemoteControl
		};

		/// <summary>
		/// Per-side items; each one is copied for both sides on every prepare, whether or not it
		/// was updated.
		/// </summary>
		public static readonly DataItemId[] SideableDataIds = {
			DataItemId.SelectionData,
			DataItemId.FittingData,
			DataItemId.DataLogging
		};
		#endregion

		#region Private fields

		private const string	GalmeriaNS = "http://www.galmeria.com/xml/2011/06/09";

		#endregion

		#region Public Methods

		public static void PrepareStandaloneSession( this SessionData sessionData, ISession standaloneSessionData )
		{
			standaloneSessionData.CreationDate = sessionData.SessionSummary.CreationDate;
			standaloneSessionData.ModuleId = sessionData.SessionSummary.ModuleId;
			foreach( var side in StrictSide.Sides )
			{
				// A missing instrument counts as an empty name, so removing an instrument still
				// marks the side dirty. For example, a stored "X" and no instrument gives
				// Equals("", "X") false, so the name becomes "" and IsSelectionDirty is set.
				var instrumentSummary = sessionData.SessionSummary.SelectedInstruments[side];
				var currentInstrumentName = instrumentSummary == null ? string.Empty : instrumentSummary.Name;
				if( ! Equals( currentInstrumentName, standaloneSessionData.InstrumentName[side] ) )
				{
					standaloneSessionData.InstrumentName[side] = currentInstrumentName;
					standaloneSessionData.IsSelectionDirty[side] = true;
				}
				var currentInstrumentSerialNumber = instrumentSummary == null ? string.Empty : instrumentSummary.SerialNumber;
				if( ! Equals( currentInstrumentSerialNumber, standaloneSessionData.InstrumentSerialNumber[side] ) )
				{
					standaloneSessionData.InstrumentSerialNumber[side] = currentInstrumentSerialNumber;
					standaloneSessionData.IsSelectionDirty[side] = true;
				}
			}

			// When the audiogram changed, both sides are cleared and marked dirty, even if only
			// one side carries data.
			if( sessionData.HasUpdatedAudiogram )
			{
				standaloneSessionData.AudiogramCreationDate.Clear();
				standaloneSessionData.AudiogramData.Clear();
				standaloneSessionData.IsAudiogramDirty[StrictSide.Left] = true;
				standaloneSessionData.IsAudiogramDirty[StrictSide.Right] = true;
				foreach( var side in StrictSide.Sides )
				{
					// A side with no audiogram gets an empty XML string, the current local time
					// and module id 0.
					if( (sessionData.AudiogramData != null) && (sessionData.AudiogramData.Audiogram.HasSide( side )) )
					{
						standaloneSessionData.AudiogramCreationDate[side] = sessionData.AudiogramData.CreationDate;
						standaloneSessionData.AudiogramData[side] = ToXmlString( side, sessionData.AudiogramData.Audiogram[side] );
						standaloneSessionData.AudiogramModuleId[side] = sessionData.AudiogramData.ModuleId;
					}
					else
					{
						standaloneSessionData.AudiogramCreationDate[side] = DateTime.Now;
						standaloneSessionData.AudiogramData[side] = String.Empty;
						standaloneSessionData.AudiogramModuleId[side] = 0;
					}
				}

			}

			// RemoteControl is left out, so only ClientProfile is copied here, and only when it
			// reports updated data.
			foreach( var dataId in CommonDataIds.Where( id => id != DataItemId.RemoteControl ) )
			{
				if( sessionData.HasUpdatedData( dataId ) )
				{
					var item = (DataProviderItem)sessionData.GetItem( dataId );
					UpdateStandaloneSession( dataId, item, standaloneSessionData );
				}
			}

			// No updated check here: a null item or empty data takes the clearing branch in
			// UpdateStandaloneSession and marks that side dirty.
			foreach( var dataId in SideableDataIds )
			{
				foreach( var side in StrictSide.Sides )
				{
					// The cast assumes every item returned is a DataProviderItem; any other item
					// type throws InvalidCastException.
					var item = (DataProviderItem)sessionData.GetItem( side, dataId );
					UpdateStandaloneSession( side, dataId, item, standaloneSessionData );
				}
			}

			// Runs last, so the remote-control id and dirty flag end at 0 and false on every
			// prepare.
			standaloneSessionData.RemoteControlId = 0;
			standaloneSessionData.IsRemoteControlDirty = false;
		}

		/// <summary>
		/// Returns the stored id for a side-less item; any id other than ClientProfile or
		/// RemoteControl throws ArgumentException.
		/// </summary>
		public static int RetrieveId( DataItemId dataId, ISession standaloneSessionData )
		{
			var result = 0;
			switch( dataId )
			{
				case DataItemId.ClientProfile:
					result = standaloneSessionData.ClientPrivateId;
					break;
				case DataItemId.RemoteControl:
					result = standaloneSessionData.RemoteControlId;
					break;
				default:
					throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, "Unexpected dataId {0}", dataId ) );
			}
			return result;
		}

		/// <summary>
		/// Per-side counterpart of RetrieveId; it accepts only FittingData, SelectionData and
		/// DataLogging and throws ArgumentException for other ids.
		/// </summary>
		public static int RetrieveId( StrictSide side, DataItemId dataId, ISession standaloneSessionData )
		{
			var result = 0;
			switch( dataId )
			{
				case DataItemId.FittingData:
					result = standaloneSessionData.FittingId[side];
					break;
				case DataItemId.SelectionData:
					result = standaloneSessionData.SelectionId[side];
					break;
				case DataItemId.DataLogging:
					result = standaloneSessionData.InstrumentLoggingId[side];
					break;
				default:
					throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, "Unexpected dataId {0}", dataId ) );
			}
			return result;
		}

		/// <summary>
		/// Update the StandaloneSession based on values of the DataProviderItem object
		/// The effective update is dependant on the IsNew property value
		/// </summary>
		/// <param name="dataId">The data id</param>
		/// <param name="item">The DataProviderItem object</param>
		/// <param name="standaloneSessionData">The StandaloneSession object which is being updated</param>
		public static void UpdateStandaloneSession( DataItemId dataId, DataProviderItem item, ISession standaloneSessionData )
		{
			switch( dataId )
			{
				case DataItemId.ClientProfile:
					// A null item clears the profile and forces it dirty, but leaves
					// ClientPrivateId as it was.
					if( item == null )
					{
						standaloneSessionData.IsClientPrivateDirty = true;
						standaloneSessionData.ClientPrivateData = string.Empty;
						standaloneSessionData.ClientPrivateCreationDate = DateTime.MinValue;
						standaloneSessionData.ClientPrivateDescription = string.Empty;
						standaloneSessionData.ClientPrivateDataFormatVersion = null;
					}
					else
					{
						// The dirty flag is overwritten by IsNew, and the id is taken only from an
						// existing item. A new item (IsNew true) gives dirty true and keeps the
						// previous ClientPrivateId.
						standaloneSessionData.IsClientPrivateDirty = item.IsNew;
						standaloneSessionData.ClientPrivateData = ToEmptyIfNull( item.Data );
						standaloneSessionData.ClientPrivateCreationDate = item.CreationDate;
						standaloneSessionData.ClientPrivateDescription = ToEmptyIfNull( item.Description );
						standaloneSessionData.ClientPrivateDataFormatVersion = item.DataFormatVersion;
						if( ! item.IsNew )
						{
							standaloneSessionData.ClientPrivateId = item.Id;
						}
					}
					break;
				case DataItemId.RemoteControl:
					if( item == null )
					{
						standaloneSessionData.IsRemoteControlDirty = true;
						standaloneSessionData.RemoteControlData = string.Empty;
						standaloneSessionData.RemoteControlCreationDate = DateTime.MinValue;
						standaloneSessionData.RemoteControlDescription = string.Empty;
						standaloneSessionData.RemoteControlDataFormatVersion = null;
					}
					else
					{
						// Unlike ClientProfile, this uses |=, so an earlier dirty flag survives.
						// Dirty true with IsNew false stays true.
						standaloneSessionData.IsRemoteControlDirty |= item.IsNew;
						standaloneSessionData.RemoteControlData = ToEmptyIfNull( item.Data );
						standaloneSessionData.RemoteControlCreationDate = item.CreationDate;
						standaloneSessionData.RemoteControlDescription = ToEmptyIfNull( item.Description );
						standaloneSessionData.RemoteControlDataFormatVersion = item.DataFormatVersion;
						if( ! item.IsNew )
						{
							standaloneSessionData.RemoteControlId = item.Id;
						}
					}
					break;
				default:
					throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, "Unexpected dataId {0}", dataId ) );
			}
		}

		/// <summary>
		/// Update the StandaloneSession based on values of the DataProviderItem object
		/// The effective update is dependant on the IsNew property value
		/// </summary>
		/// <param name="side">The object side</param>
		/// <param name="dataId">The data id</param>
		/// <param name="item">The DataProviderItem object</param>
		/// <param name="standaloneSessionData">The StandaloneSession object which is being updated</param>
		public static void UpdateStandaloneSession( StrictSide side, DataItemId dataId, DataProviderItem item, ISession standaloneSessionData )
		{
			switch( dataId )
			{
				case DataItemId.FittingData:
					// A present item with empty Data is treated like a missing one. The id step
					// below still copies its Id when it is not new, so an existing record with
					// empty data keeps its id.
					if( ( item == null ) || String.IsNullOrEmpty( item.Data ) )
					{
						standaloneSessionData.IsFittingDirty[side] = true;
						standaloneSessionData.FittingData.Clear( side );
						standaloneSessionData.FittingCreationDate[side] = DateTime.MinValue;
						standaloneSessionData.FittingDescription.Clear( side );
						standaloneSessionData.FittingDataFormatVersion.Clear( side );
					}
					else
					{
						standaloneSessionData.IsFittingDirty[side] = item.IsNew;
						// Description is stored as given here; the side-less overload passes it
						// through ToEmptyIfNull instead.
						standaloneSessionData.FittingData[side] = item.Data;
						standaloneSessionData.FittingCreationDate[side] = item.CreationDate;
						standaloneSessionData.FittingDescription[side] = item.Description;
						standaloneSessionData.FittingDataFormatVersion[side] = item.DataFormatVersion;
					}
					if( ( item != null ) && ! item.IsNew  )
					{
						standaloneSessionData.FittingId[side] = item.Id;
					}
					break;
				case DataItemId.SelectionData:
					if( ( item == null ) || String.IsNullOrEmpty( item.Data ) )
					{
						standaloneSessionData.IsSelectionDirty[side] = true;
						standaloneSessionData.SelectionData.Clear( side );
						standaloneSessionData.SelectionCreationDate[side] = DateTime.MinValue;
						standaloneSessionData.SelectionDescription.Clear( side );
						standaloneSessionData.SelectionDataFormatVersion.Clear( side );
					}
					else
					{
						// Uses |=, so a dirty flag set by an instrument name or serial change in
						// PrepareStandaloneSession is not lost when an existing selection item is
						// copied.
						standaloneSessionData.IsSelectionDirty[side] |= item.IsNew;
						standaloneSessionData.SelectionData[side] = item.Data;
						standaloneSessionData.SelectionCreationDate[side] = item.CreationDate;
						standaloneSessionData.SelectionDescription[side] = item.Description;
						standaloneSessionData.SelectionDataFormatVersion[side] = item.DataFormatVersion;
					}
					if( ( item != null ) && ! item.IsNew  )
					{
						standaloneSessionData.SelectionId[side] = item.Id;
					}
					break;
				case DataItemId.DataLogging:
					if( ( item == null ) || String.IsNullOrEmpty( item.Data ) )
					{
						standaloneSessionData.IsInstrumentLoggingDirty[side] = true;
						standaloneSessionData.InstrumentLoggingData.Clear( side );
						standaloneSessionData.InstrumentLoggingCreationDate[side] = DateTime.MinValue;
						standaloneSessionData.InstrumentLoggingDescription.Clear( side );
						standaloneSessionData.InstrumentLoggingDataFormatVersion.Clear( side );
					}
					else
					{
						// Plain assignment as for fitting, so an existing item clears an earlier
						// dirty flag.
						standaloneSessionData.IsInstrumentLoggingDirty[side] = item.IsNew;
						standaloneSessionData.InstrumentLoggingData[side] = item.Data;
						standaloneSessionData.InstrumentLoggingCreationDate[side] = item.CreationDate;
						standaloneSessionData.InstrumentLoggingDescription[side] = item.Description;
						standaloneSessionData.InstrumentLoggingDataFormatVersion[side] = item.DataFormatVersion;
					}
					if( ( item != null ) && ! item.IsNew  )
					{
						standaloneSessionData.InstrumentLoggingId[side] = item.Id;
					}
					break;
				default:
					throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, "Unexpected dataId {0}", dataId ) );
			}
		}

		/// <summary>
		/// Produces one element of the form &lt;Audiograms Side="..."&gt; holding the audiograms'
		/// own XML, without an XML declaration. The end element and the flush into sb happen when
		/// the using block disposes the writer, which is why sb is read only after the block.
		/// </summary>
		public static string ToXmlString( StrictSide side, IAudiograms audiograms )
		{
			var sb = new StringBuilder();
			var writerSettings = new XmlWriterSettings {OmitXmlDeclaration = true};
			using( var xmlWriter = XmlWriter.Create( sb, writerSettings ) )
			{
				xmlWriter.WriteStartElement( "Audiograms" );
				xmlWriter.WriteAttributeString( "Side", side.ToString() );
				audiograms.WriteXml( xmlWriter );
			}
			return sb.ToString();
		}

		/// <summary>
		/// IsStartElement first skips any declaration, whitespace or comments. ReadXml runs only
		/// when the first content node is an element; otherwise the returned Audiograms is left as
		/// constructed.
		/// </summary>
		public static Audiograms CreateAudiogram( string xmlString )
		{
			var audiogram = new Audiograms();
			using( var reader = new StringReader( xmlString ) )
			using( var xmlReader = XmlReader.Create( reader ) )
			{
				if( xmlReader.Read() && xmlReader.IsStartElement() )
				{
					audiogram.ReadXml( xmlReader );
				}
			}
			// Each of the AC, BC and UCL curves is cleaned after parsing, so out-of-range stored
			// values never reach callers.
			ValidateAudiogram( audiogram.AC );
			ValidateAudiogram( audiogram.BC );
			ValidateAudiogram( audiogram.UCL );

			return audiogram;
		}

		/// <summary>
		/// Resets audiogram status values outside the known range to NoStatus,
		/// keeping the masked status values
		/// </summary>
		/// <param name="audiogram">a single audiogram</param>
		private static void ValidateAudiogram( IAudiogram audiogram )
		{
			// A curve that is absent is skipped.
			if( null ==  audiogram )
			{
				return;
			}
			foreach( var frequency in audiogram.Frequencies )
			{
				try
				{
					var status = audiogram.GetAudiogramInformationAtFrequency( frequency );
					// Values from NoStatus through NonMeasured are kept. Values outside that range
					// are reset to NoStatus unless they are one of the three masked statuses. The
					// test relies on the numeric ordering of AudiogramStatus.
					if( ( status < AudiogramStatus.NoStatus ) || ( status > AudiogramStatus.NonMeasured ) )
					{
						#pragma warning disable CS0618
						if( ( AudiogramStatus.MaskedNotMeasurable != status )
							&& ( AudiogramStatus.MaskedNoResponse != status )
							&& ( AudiogramStatus.MaskedNoStatus != status )
						  )
						{
							audiogram.SetAudiogramInformation( frequency, AudiogramStatus.NoStatus );
						}
						#pragma warning restore CS0618
					}
				}
				catch
				{
					// If reading a frequency throws, a reset to NoStatus is attempted. A failure
					// of that reset is swallowed too, so one bad frequency does not stop the loop.
					try
					{
						audiogram.SetAudiogramInformation( frequency, AudiogramStatus.NoStatus );
					}
					catch { }
				}
			}
		}

		public static DateTime GetAudiogramDate( Sideable<DateTime> dateAudiogram )
		{
			// Returns the later of the two side dates. Left at 10:00 and Right at 09:00 gives
			// 10:00; equal dates return Right, which has the same value.
			return dateAudiogram.Left > dateAudiogram.Right ? dateAudiogram.Left : dateAudiogram.Right;
		}

		/// <summary>
		/// Used as an extension so that null strings are stored as empty ones.
		/// </summary>
		public static string ToEmptyIfNull( this string val )
		{
			return (val == null) ? string.Empty : val;
		}
		#endregion
	}
}
