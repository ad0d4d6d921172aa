/*
 * Static helpers for the OAS data provider, built around session and client data. Dates compare
 * with a one-second tolerance, and lists or per-side collections of data items get equality checks
 * and order-dependent hashes. Extension methods write Id, ConnectionHandle or the new state by
 * casting to persistence interfaces or concrete types. Session routines stamp dates from a single
 * DateTime.Now, check and repair which data items may appear in the common part or on each side
 * according to the module id, and spread the new state from changed items to their dependents
 * until a round changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataProvider
{
	// The office data types; the same names in Galmeria.Phoenix(.BusinessLogic) would bind first.
	using ClientData = Galmeria.Office.DataProvider.ClientData;
	using SessionData = Galmeria.Office.DataProvider.SessionData;
	using StrictSide = Galmeria.Office.DataProvider.StrictSide;
	using Side = Galmeria.Office.DataProvider.Side;

	public static class DataToolbox
	{
		/// <summary>
		/// Tolerance used by Compare: times whose difference is strictly below one second count as
		/// equal.
		/// </summary>
		private const double TimeDelta = 1.0; // in seconds

		/// <summary>
		/// True when the two times lie less than TimeDelta apart, per Compare; e.g. 10:00:00.2 and
		/// 10:00:00.9 are equal.
		/// </summary>
		public static bool Equals(DateTime d1, DateTime d2)
		{
			return Compare(d1, d2) == 0;
		}

		/// <summary>
		/// Rebuilds the value from its parts down to whole seconds, keeping Kind; e.g. 12:00:05.999
		/// becomes 12:00:05.000.
		/// </summary>
		public static DateTime TruncateMilliseconds(DateTime dateTime)
		{
			return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second,
				dateTime.Kind);
		}

		/// <summary>
		/// Returns 0 within the tolerance, otherwise the sign of t1 - t2. Trace: a difference of
		/// 0.4 s gives 0, exactly 1.0 s gives 1 because the check is strict, and -1.5 s gives -1.
		/// </summary>
		public static int Compare(DateTime t1, DateTime t2)
		{
			// is the difference smaller than TimeDelta?
			double diff = (t1 - t2).TotalSeconds;
			if (Math.Abs(diff) < TimeDelta)
			{
				return 0;
			}
			else if (diff >= 0)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Both null is a match and one null is not. Otherwise counts must agree and every item of
		/// dataList2 must be found in dataList1 by Equals; order is ignored and multiplicity is not
		/// counted, so {a, a, b} and {a, b, b} match.
		/// </summary>
		public static bool ContainSameElements(IEnumerable<IDataProviderItem> dataList1, IEnumerable<IDataProviderItem> dataList2)
		{
			// handle null cases first
			if ((dataList1 == null) && (dataList2 == null))
			{
				return true;
			}
			else if (dataList1 == null)
			{
				return false;
			}
			else if (dataList2 == null)
			{
				return false;
			}
			// both not null
			else
			{
				// A size mismatch ends the check before any per-item lookup.
				if (dataList1.Count() != dataList2.Count())
				{
					return false;
				}
				bool result = true;
				// &= keeps scanning after the first miss; the result only becomes false, never
				// true again.
				foreach (var dataProviderItem in dataList2)
				{
					result &= dataList1.Contains(dataProviderItem);
				}
				return result;
			}
		}

		/// <summary>
		/// Per-side variant: both null match, one null does not, the side counts must agree, and
		/// then each side of data1 is compared with the same side of data2 through the list
		/// overload.
		/// </summary>
		public static bool ContainSameElements(ISideableReadOnly<IEnumerable<IDataProviderItem>> data1, ISideableReadOnly<IEnumerable<IDataProviderItem>> data2)
		{
			if ((data1 == null) && (data2 == null))
			{
				return true;
			}
			if (data1 == null || data2 == null)
			{
				return false;
			}
			if (data1.Count != data2.Count)
			{
				return false;
			}
			bool result = true;
			foreach (StrictSide side in data1.StrictSides)
			{
				// && skips the list comparison for the remaining sides once one side differs.
				result = result && ContainSameElements(data1[side], data2[side]);
			}
			return result;
		}

		/// <summary>
		/// Order-dependent fold: each step multiplies the running value by 397 and XORs in the
		/// item's hash, with null items adding 0; a null or empty list hashes to 0. E.g. item
		/// hashes 1 then 2 give 1, then 397 ^ 2 = 399.
		/// </summary>
		public static int HashCode(IEnumerable<IDataProviderItem> dataList)
		{
			int result = 0;
			if (dataList != null)
			{
				foreach (var dataProviderItem in dataList)
				{
					result = result * 397 ^ (dataProviderItem != null ? dataProviderItem.GetHashCode() : 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Same fold as the list overload, over the per-side item counts in enumeration order.
		/// </summary>
		public static int HashCode(ISideableReadOnly<IEnumerable<IDataProviderItem>> data)
		{
			int result = 0;
			if (data != null)
			{
				foreach (var item in data)
				{
					// Only counts enter the hash, so two sides holding different items in equal
					// numbers hash alike.
					result = result * 397 ^ (item != null ? item.Count() : 0);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Writes Id through IPersistentData, which the item must implement or the cast throws
		/// InvalidCastException; the other SetId and SetConnectionHandle overloads do the same for
		/// their types.
		/// </summary>
		public static void SetId(this IDataProviderItem data, int id)
		{
			((IPersistentData) data).Id = id;
		}
		
		public static void SetId(this IAudiogramData data, int id)
		{
			((IPersistentData) data).Id = id;
		}
		
		public static void SetId(this IClientData data, int id)
		{
			((IPersistentData) data).Id = id;
		}
		
		/// <summary>
		/// Sets the connection handle through the same IPersistentData cast as SetId.
		/// </summary>
		public static void SetConnectionHandle(this IDataProviderItem data, ConnectionHandle connectionHandle)
		{
			((IPersistentData) data).ConnectionHandle = connectionHandle;
		}
		
		public static void SetConnectionHandle(this IAudiogramData data, ConnectionHandle connectionHandle)
		{
			((IPersistentData) data).ConnectionHandle = connectionHandle;
		}
		
		public static void SetConnectionHandle(this IClientData data, ConnectionHandle connectionHandle)
		{
			((IPersistentData) data).ConnectionHandle = connectionHandle;
		}
		
		/// <summary>
		/// Requires the concrete AudiogramData type; any other IAudiogramData implementation makes
		/// the cast throw.
		/// </summary>
		public static void MarkAsNew(this IAudiogramData data)
		{
			((AudiogramData)data).MarkAsNew();
		}

		/// <summary>
		/// Same 397-multiply-and-XOR fold as the list overload, over each element of the sideable
		/// collection in enumeration order; null elements add 0.
		/// </summary>
		public static int HashCode<T>(ISideableReadOnly<T> collection) where T : class
		{
			int result = 0;
			if (collection != null)
			{
				foreach (var t in collection)
				{
					result = result * 397 ^ (t?.GetHashCode() ?? 0);
				}
			}

			return result;
		}

		/// <summary>
		/// Null handling matches ContainSameElements. Each side of collection1 must exist in
		/// collection2 and hold a value equal by object.Equals; sides present only in collection2
		/// are not examined.
		/// </summary>
		public static bool Equals<T>(ISideableReadOnly<T> collection1, ISideableReadOnly<T> collection2) where T : class
		{
			if ((collection1 == null) && (collection2 == null))
			{
				return true;
			}
			if ((collection1 == null) || (collection2 == null))
			{
				return false;
			}
			foreach (StrictSide side in collection1.StrictSides)
			{
				if (!collection2.HasSide(side))
				{
					return false;
				}
				if (!object.Equals(collection1[side], collection2[side]))
				{
					return false;
				}
			}
			return true;
		}

		public static void UpdateCreationDateForNewItems(ISessionData sessionData)
		{
			// Read once so every item stamped in this call gets the identical creation date.
			var dateTime = DateTime.Now;
			var updated = false;
			
			// A null AudiogramData casts to null, and the ?. with ?? false skips it.
			var persistentAudiogramData = (IPersistentData)sessionData.AudiogramData;
			if (persistentAudiogramData?.IsNew ?? false)
			{
				persistentAudiogramData.CreationDate = dateTime;
				updated = true;
			}
			
			// Every common and per-side item is cast to IPersistentData; an item not implementing
			// it makes the cast throw.
			foreach (var persistentData in sessionData.CommonData.Select(dataItem => (IPersistentData)dataItem).Where(p => p.IsNew))
			{
				persistentData.CreationDate = dateTime;
				updated = true;
			}

			foreach (var dataProviderItemsList in sessionData.Data)
			{
				foreach (var persistentData in dataProviderItemsList.Select(dataItem => (IPersistentData)dataItem).Where(p => p.IsNew))
				{
					persistentData.CreationDate = dateTime;
					updated = true;
				}
			}

			var sessionPersistentData = (IPersistentData)sessionData;
			
			// The session itself is stamped when it is new or when any of its items was; e.g. a
			// saved session with one new fitting item gets its CreationDate set to the same
			// timestamp.
			if (updated || sessionPersistentData.IsNew)
			{
				sessionPersistentData.CreationDate = dateTime;
			}
		}
		
		/// <summary>
		/// Rejects null, then touches only client data owned by the given connection handle: new
		/// data gets a CreationDate, existing data a ModificationDate, both from DateTime.Now.
		/// </summary>
		public static void CheckClientDataConsistency(IClientData clientData, ConnectionHandle connectionHandle)
		{
			if (clientData is null)
			{
				throw new OasDataProviderException("Null client data");
			}
			
			// The cast requires the concrete ClientData type.
			var cd = (ClientData) clientData;

			// Data from another connection is left unchanged, without error.
			if (cd.ConnectionHandle != connectionHandle)
			{
				return;
			}
			
			var dateTime = DateTime.Now;
			
			if (cd.IsNew)
			{
				cd.CreationDate = dateTime;
			}
			else
			{
				cd.ModificationDate = dateTime;
			}
		}

		/// <summary>
		/// Throws OasDataProviderException at the first broken rule and leaves the session
		/// unchanged. The module id must match the connection key, side-specific items may not sit
		/// in the common part, side-unspecific ones may not sit on a side, fitting data needs
		/// selection data on its side, selection data needs a selected instrument, a remote control
		/// needs selection on some side, and not-allowed items may appear nowhere.
		/// </summary>
		public static void CheckSessionDataConsistency(SessionData sessionData, ConnectionKey connectionKey)
		{
			if (sessionData is null)
			{
				throw new OasDataProviderException("Null session data");
			}

			if (sessionData.SessionSummary.ModuleId != connectionKey.ModuleId)
			{
				throw new OasDataProviderException(string.Format(CultureInfo.InvariantCulture, "Unexpected module id: {0}",
					connectionKey.ModuleId));
			}

			DataItemId[] sideUnspecificDataItems;
			DataItemId[] sideSpecificDataItems;
			DataItemId[] notAllowedDataItems;

			// Modules matched by IsLegacyModule may carry DataLogging per side and forbid nothing;
			// every other module forbids DataLogging everywhere.
			if (IsLegacyModule(sessionData.SessionSummary.ModuleId))
			{
				sideUnspecificDataItems = new DataItemId[]
				{
					DataItemId.ClientProfile,
					DataItemId.RemoteControl,
				};
                sideSpecificDataItems = new DataItemId[]
				{
					DataItemId.SelectionData,
					DataItemId.FittingData,
                    DataItemId.DataLogging
				};
                notAllowedDataItems = Array.Empty<DataItemId>();
			}
			else
			{
				sideUnspecificDataItems = new DataItemId[]
				{
					DataItemId.ClientProfile,
					DataItemId.RemoteControl,
				};
				sideSpecificDataItems = new DataItemId[]
				{
					DataItemId.SelectionData,
					DataItemId.FittingData,
                };
                notAllowedDataItems = new DataItemId[]
                {
                    DataItemId.DataLogging
                };
            }

			// GetItem without a side reads the common part; any side-specific item found there is
			// rejected.
			foreach (var dataItem in sideSpecificDataItems)
			{
				if (sessionData.GetItem(dataItem) != null)
				{
					throw new OasDataProviderException(string.Format(CultureInfo.InvariantCulture, "Unexpected {0} data in a side unspecific part",
						dataItem));
				}
			}

			var remoteControl = sessionData.GetItem(DataItemId.RemoteControl);

			// Records which sides have selection data, for the remote-control check after the
			// loop.
			var selectionDataExists = new Galmeria.Office.DataProvider.Sideable<bool>();
			foreach (var side in StrictSide.Sides)
			{
				var selectionData = sessionData.GetItem(side, DataItemId.SelectionData);
				var fittingData = sessionData.GetItem(side, DataItemId.FittingData);

				if ((selectionData == null) && (fittingData != null))
				{
					throw new OasDataProviderException("Missing selection data");
				}
				
				// The session summary must name a selected instrument for every side that has
				// selection data.
				var sessionSummaryInstrument = sessionData.SessionSummary.SelectedInstruments[side];

				if (selectionData != null)
				{
					selectionDataExists[side] = true;
					if (sessionSummaryInstrument == null)
					{
						throw new OasDataProviderException("Missing session summary data");
					}
				}

				foreach (var dataItem in sideUnspecificDataItems)
				{
					if (sessionData.GetItem(side, dataItem) != null)
					{
						throw new OasDataProviderException(string.Format(CultureInfo.InvariantCulture,
							"Unexpected {0} data on the side: {1}", dataItem, side));
					}
				}
			}

			// A remote control in the common part needs selection data on at least one side; e.g.
			// selection only on the right passes.
			if ((remoteControl != null) && !selectionDataExists[StrictSide.Left] &&
			    !selectionDataExists[StrictSide.Right])
			{
				throw new OasDataProviderException("Missing selection data");
			}

			// The not-allowed list is empty for legacy modules, so both loops below do nothing for
			// them.
			foreach (var side in StrictSide.Sides)
			{
				foreach (var dataItem in notAllowedDataItems)
				{
					if (sessionData.GetItem(side, dataItem) is not null)
					{
						throw new OasDataProviderException(string.Format(CultureInfo.InvariantCulture,
							"Not allowed {0} data on the side: {1}", dataItem, side));
					}
				}
			}

			foreach (var dataItem in notAllowedDataItems)
			{
				if (sessionData.GetItem(dataItem) is not null)
				{
					throw new OasDataProviderException(string.Format(CultureInfo.InvariantCulture,
						"Not allowed {0} data ", dataItem));
				}
			}
		}

		/// <summary>
		/// Matches the listed module ids literally; the result picks the item lists used by
		/// CheckSessionDataConsistency.
		/// </summary>
		private static bool IsLegacyModule(int moduleId)
		{
            return moduleId switch
            {
                196609
                    or 3211313
                    or 3211371 => true,
                _ => false,
            };
		}

		/// <summary>
		/// Literal module id list used by ValidateSessionData to require fitting data alongside
		/// selection data.
		/// </summary>
		private static bool IsBelmerexModule(int moduleId)
		{
			return moduleId switch
			{
				196609
					or 196617
					or 196625 => true,
				_ => false,
			};
		}

        /// <summary>
        /// Makes the IsNew state agree across sides: if exactly one side's item is new, the other
        /// side's item is marked new. E.g. left new and right saved marks right; if one side has no
        /// item, the ?. call does nothing.
        /// </summary>
        private static void PropagateDirtyFlag(SessionData session, DataItemId dataItemId)
        {
            var left = session.GetItem(StrictSide.Left, dataItemId) as DataProviderItem;
            var right = session.GetItem(StrictSide.Right, dataItemId) as DataProviderItem;
            var leftIsDirty = left is not null && left.IsNew;
            var rightIsDirty = right is not null && right.IsNew;
            if (leftIsDirty && !rightIsDirty)
            {
                right?.MarkAsNew();
            }

            if (!leftIsDirty && rightIsDirty)
            {
                left?.MarkAsNew();
            }
        }

        /// <summary>
        /// Marks as new the items that depend on changed data, mutating the session in place. An
        /// updated audiogram first marks the client profile, the remote control and both sides'
        /// selection and fitting data.
        /// </summary>
        public static void MarkAsNewDependentItems(SessionData session)
        {
            if (session.HasUpdatedAudiogram)
            {
                foreach (var item in GetDependentFromAudiogramItems(session).Where(d => !d.IsNew))
                {
                    item.MarkAsNew();
                }
            }

            // data from both sides must be dirty or neither one
            PropagateDirtyFlag(session, DataItemId.SelectionData);
            PropagateDirtyFlag(session, DataItemId.FittingData);

            // when an item is set to dirty then there might be need to set others dependent items as dirty too
            // loop until there are no more dependent items to set as dirty
            var continueMarkingAsNew = true;
            // Each round runs the common pass and, only if that marked nothing, the side-specific
            // pass, because || short-circuits. The loop stops after a round in which neither pass
            // marked anything; each pass marks only items whose IsNew is still false.
            while (continueMarkingAsNew)
            {
                continueMarkingAsNew = MarkAsNewCommonDependentItems(session);
                continueMarkingAsNew = continueMarkingAsNew || MarkAsNewSideSpecificDependentItems(session);
            }
        }

		/// <summary>
		///     Truncates a string to max length, returning the whole string otherwise
		/// </summary>
		/// <param name="value">The string value</param>
		/// <param name="maxLength">Max length of string</param>
		/// <returns>String truncated to max length if longer</returns>
		public static string Truncate(string value, int maxLength)
		{
			// Null and empty pass through unchanged; a negative maxLength on a non-empty string
			// makes Substring throw ArgumentOutOfRangeException.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			if (value.Length > maxLength)
			{
				return value.Substring(0, maxLength);
			}
			else
			{
				return value;
			}
		}

        /// <summary>
        /// For every common item that is a new DataProviderItem, marks its dependents that are not
        /// yet new, both common ones and those on either side. Returns true only if something was
        /// marked, which drives the loop in MarkAsNewDependentItems.
        /// </summary>
        private static bool MarkAsNewCommonDependentItems(ISessionData session)
        {
            var changesMade = false;
            foreach (var item in session.CommonData)
            {
                if (item is not DataProviderItem dataProviderItem || !dataProviderItem.IsNew)
                {
                    continue;
                }

                foreach (var dependentItem in GetDependentItems(session, dataProviderItem.DataId)
                             .Where(d => !d.IsNew))
                {
                    dependentItem.MarkAsNew();
                    changesMade = true;
                }
            }

            return changesMade;
        }

        /// <summary>
        /// Per-side counterpart: for each present side, each new item marks its dependents on the
        /// same side and in the common part, never on the other side.
        /// </summary>
        private static bool MarkAsNewSideSpecificDependentItems(ISessionData session)
        {
            var changesMade = false;
            foreach (var side in StrictSide.Sides)
            {
                if (session.Data.HasSide(side))
                {
                    foreach (var item in session.Data[side])
                    {
                        if (item is not DataProviderItem dataProviderItem || !dataProviderItem.IsNew)
                        {
                            continue;
                        }

                        foreach (var dependentItem in GetDependentItems(session, side, dataProviderItem.DataId)
                                     .Where(d => !d.IsNew))
                        {
                            dependentItem.MarkAsNew();
                            changesMade = true;
                        }
                    }
                }
            }

            return changesMade;
        }

        /// <summary>
        /// The six candidates touched by an audiogram update, with missing items filtered out; the
        /// Where is lazy, so filtering happens when the caller enumerates.
        /// </summary>
        private static IEnumerable<DataProviderItem> GetDependentFromAudiogramItems(ISessionData session)
        {
            return new List<DataProviderItem?>
            {
                session.GetItem(DataItemId.ClientProfile) as DataProviderItem,
                session.GetItem(DataItemId.RemoteControl) as DataProviderItem,
                session.GetItem(StrictSide.Left, DataItemId.SelectionData) as DataProviderItem,
                session.GetItem(StrictSide.Right, DataItemId.SelectionData) as DataProviderItem,
                session.GetItem(StrictSide.Left, DataItemId.FittingData) as DataProviderItem,
                session.GetItem(StrictSide.Right, DataItemId.FittingData) as DataProviderItem
            }.Where(dataItem => dataItem is not null);
        }

        /// <summary>
        /// For each dependent id, collects the common item and the items of both sides that exist,
        /// so one id can yield up to three items.
        /// </summary>
        private static IEnumerable<DataProviderItem> GetDependentItems(ISessionData session, DataItemId dataItemId)
        {
            var dependentItems = new List<DataProviderItem>();
            foreach (var commonDependentItemId in GetDependentItemIds(dataItemId))
            {
                if (session.GetItem(commonDependentItemId) is DataProviderItem dependentDataProviderItem)
                {
                    dependentItems.Add(dependentDataProviderItem);
                }

                foreach (var side in StrictSide.Sides)
                {
                    dependentDataProviderItem = session.GetItem(side, commonDependentItemId) as DataProviderItem;
                    if (dependentDataProviderItem is not null)
                    {
                        dependentItems.Add(dependentDataProviderItem);
                    }
                }
            }

            return dependentItems;
        }

        /// <summary>
        /// Like the overload above, but limited to the given side plus the common part.
        /// </summary>
        private static IEnumerable<DataProviderItem> GetDependentItems(ISessionData session, StrictSide side,
            DataItemId dataItemId)
        {
            var dependentItems = new List<DataProviderItem>();
            foreach (var commonDependentItemId in GetDependentItemIds(dataItemId))
            {
                if (session.GetItem(side, commonDependentItemId) is DataProviderItem dependentDataProviderItem)
                {
                    dependentItems.Add(dependentDataProviderItem);
                }

                dependentDataProviderItem = session.GetItem(commonDependentItemId) as DataProviderItem;
                if (dependentDataProviderItem is not null)
                {
                    dependentItems.Add(dependentDataProviderItem);
                }
            }

            return dependentItems;
        }

        /// <summary>
        /// Fixed dependency table: ClientProfile drives selection, fitting and remote control;
        /// SelectionData drives fitting and remote control; RemoteControl drives fitting. Any other
        /// id, FittingData included, yields an empty list. E.g. a new left SelectionData marks the
        /// left FittingData and the common RemoteControl.
        /// </summary>
        private static IEnumerable<DataItemId> GetDependentItemIds(DataItemId dataItemId)
        {
            var dependentItemIds = new List<DataItemId>();

            switch (dataItemId)
            {
                case DataItemId.ClientProfile:
                    dependentItemIds.Add(DataItemId.SelectionData);
                    dependentItemIds.Add(DataItemId.FittingData);
                    dependentItemIds.Add(DataItemId.RemoteControl);
                    break;
                case DataItemId.SelectionData:
                    dependentItemIds.Add(DataItemId.FittingData);
                    dependentItemIds.Add(DataItemId.RemoteControl);
                    break;
                case DataItemId.RemoteControl:
                    dependentItemIds.Add(DataItemId.FittingData);
                    break;
            }

            return dependentItemIds;
        }

        /// <summary>
        /// Repairs rather than rejects, and a null session counts as valid. On each present side,
        /// fitting data without selection data clears that side and its selected instrument. For
        /// modules matched by IsBelmerexModule, selection data without fitting data does the same.
        /// Returns false if any side was cleared.
        /// </summary>
        public static bool ValidateSessionData(ISessionData session)
        {
            if (session is null)
            {
                return true;
            }

            var valid = true;
            foreach (var side in StrictSide.Sides)
            {
                if (!session.Data.HasSide(side))
                {
                    continue;
                }

                var selectionData = session.GetItem(side, DataItemId.SelectionData);
                var fittingData = session.GetItem(side, DataItemId.FittingData);

                // Empty here means the item is missing or its Data string is null or whitespace,
                // per IsNullOrEmpty.
                if (!IsNullOrEmpty(fittingData) && IsNullOrEmpty(selectionData))
                {
                    // no fitting data if there is no selection data
                    session.ClearData(side);
                    session.SessionSummary.SelectedInstruments[side] = null;
                    valid = false;
                }
                else if (IsBelmerexModule(session.SessionSummary.ModuleId) && IsNullOrEmpty(fittingData) && !IsNullOrEmpty(selectionData))
                {
                    // must have fitting data if there is selection data
                    session.ClearData(side);
                    session.SessionSummary.SelectedInstruments[side] = null;
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Trims the first and last names in place, and null becomes string.Empty; a null summary
        /// is ignored.
        /// </summary>
        public static void ValidateClientSummary(this ClientSummary summary)
        {
            if (summary == null)
            {
                return;
            }
            summary.FirstName = Trim(summary.FirstName);
            summary.LastName = Trim(summary.LastName);
        }

        /// <summary>
        /// Trims the summary names through ValidateClientSummary, then each listed contact and
        /// insurance field; whitespace-only values end up empty.
        /// </summary>
        public static void ValidateClient(this ClientData clientData)
        {
            if (clientData == null)
            {
                return;
            }

            ValidateClientSummary(clientData);
            clientData.Title = Trim(clientData.Title);
            clientData.Address1 = Trim(clientData.Address1);
            clientData.Address2 = Trim(clientData.Address2);
            clientData.Address3 = Trim(clientData.Address3);
            clientData.State = Trim(clientData.State);
            clientData.ZipCode = Trim(clientData.ZipCode);
            clientData.City = Trim(clientData.City);
            clientData.HomePhone = Trim(clientData.HomePhone);
            clientData.CellPhone = Trim(clientData.CellPhone);
            clientData.WorkPhone = Trim(clientData.WorkPhone);
            clientData.Fax = Trim(clientData.Fax);
            clientData.SocialSecurity = Trim(clientData.SocialSecurity);
            clientData.Email = Trim(clientData.Email);
            clientData.Referral = Trim(clientData.Referral);
            clientData.Physician = Trim(clientData.Physician);
            clientData.Insurance1 = Trim(clientData.Insurance1);
            clientData.Insurance1Number = Trim(clientData.Insurance1Number);
            clientData.Insurance2 = Trim(clientData.Insurance2);
            clientData.Insurance2Number = Trim(clientData.Insurance2Number);
        }

        /// <summary>
        /// Null or empty gives string.Empty, so the trimmed fields never end up null.
        /// </summary>
        private static string Trim(string? value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
        
        /// <summary>
        /// A missing item and an item whose Data is null, empty or whitespace both count as empty.
        /// </summary>
        private static bool IsNullOrEmpty(IDataProviderItem? data)
        {
            return string.IsNullOrWhiteSpace(data?.Data);
        }
    }
}
