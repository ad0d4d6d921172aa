/*
 * Converts data items between the intermediate form used by the data provider and INoahAction
 * records, in both directions, using one static table keyed by module, data item and side.
 * ToAction looks up the item's module, data item and side and fills the action's common fields
 * through BuildActionFromIntermediateDataItem. It then puts the main payload in the private or
 * public data slot and an optional additional payload in the other slot. ToIntermediateDataItem
 * does the reverse lookup by module and data type code, rebuilds candidate items from both data
 * slots, and keeps the ones the mapping names. In both directions the mapping's adapter is invoked
 * with in or out arguments, and dependencies are carried across.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Stateless static converter. Every lookup goes through storageLocationMappings, which is
    /// private to this class and only read by the methods here.
    /// </summary>
    internal static class NhaFileActionDataItemConverter
    {
        /// <summary>
        /// Fills noahAction from intermediateDataItem and returns true only when the matching
        /// mapping names a known primary storage. When no mapping matches, or the primary storage
        /// is nsUnknown, the action still gets its common fields (description, id, creation date,
        /// group) but no payload, and false is returned. Throws ArgumentException when dataItem is
        /// not a DataProviderItem, before anything on the action is changed.
        /// </summary>
        internal static bool ToAction(IntermediateDataItem intermediateDataItem, INoahAction noahAction)
        {
            // The pattern both checks the type and binds dataItem, whose Data and DataId are used
            // below. A null dataItem also fails the pattern and throws.
            if (!(intermediateDataItem.dataItem is DataProviderItem dataItem))
            {
                throw new ArgumentException("IntermediateDataItem.dataItem passed must be of type DataItem", nameof(intermediateDataItem));
            }

            var side = intermediateDataItem.side;
            var moduleId = intermediateDataItem.ModuleId;
            // Side comes from the intermediate item, so a fitting item for Side.Left and one for
            // Side.Right reach different entries in the table (131 and 132).
            var oasTypeLocation = new OasTypeLocation(moduleId, dataItem.DataId, side);

            // Both storages start as nsUnknown, so an unmapped item skips every storage branch
            // below and the method returns false.
            var noahStorage = NoahStorage.nsUnknown;
            var additionalNoahStorage = NoahStorage.nsUnknown;

            // Compares the three fields explicitly in a linear scan instead of doing a dictionary
            // lookup, so the match does not depend on how OasTypeLocation implements equality.
            // With no match, FirstOrDefault yields the default pair, whose Key and Value are both
            // null. Example: a LegacyGenieNet DataLogging item for Side.Right has no entry,
            // because only Left and Both are listed, and it falls into that case.
            var KeyValuePair = storageLocationMappings.FirstOrDefault(p => p.Key.ModuleId == oasTypeLocation.ModuleId && p.Key.DataItemId == oasTypeLocation.DataItemId && p.Key.Side == oasTypeLocation.Side);
            var oastypeLocation = KeyValuePair.Key;
            var noahTypeLocation = KeyValuePair.Value;

            // Common fields are written first, even with a null mapping. The payload and
            // format-code assignments below run afterwards and can overwrite what this call set,
            // such as DataFormatCodeStandard.
            BuildActionFromIntermediateDataItem(intermediateDataItem, noahTypeLocation, noahAction);

            // Storages are read only when a key was found. Every value in the table is a non-null
            // NoahTypeLocation, so a found key always comes with a usable value.
            if (oastypeLocation is not null)
            {
                var noahTypeLocationData = noahTypeLocation;
                noahStorage = noahTypeLocationData.NoahStorage;
                additionalNoahStorage = noahTypeLocationData.AdditionalNoahStorage;
            }

            // Taken from the intermediate item, the same source
            // BuildActionFromIntermediateDataItem used, not from the mapping. Each table value
            // repeats its key's module anyway.
            noahAction.ModuleId = intermediateDataItem.ModuleId;

            // The primary payload goes to one slot, and the other slot is set to an empty string,
            // not null. Example: a GenesisGenie FittingData Left item (131, nsPrivate) ends with
            // PrivateData holding the item's data and PublicData empty.
            if (noahStorage == NoahStorage.nsPrivate)
            {
                noahAction.PrivateData = dataItem.Data;

                noahAction.PublicData = "";
            }

            // Reached only for entries whose primary storage is nsPublic. In the table these are
            // the SapphireOasis fitting, selection and remote-control entries.
            if (noahStorage == NoahStorage.nsPublic)
            {
                noahAction.PublicData = dataItem.Data;

                noahAction.PrivateData = "";
            }

            //Grab and save any data and version
            if (additionalNoahStorage == NoahStorage.nsPublic && intermediateDataItem.additionalDataItem != null)
            {
                // In every table entry with a known additional storage, that storage differs from
                // the primary one. So this overwrites the slot the primary branch emptied, and the
                // version replaces the default standard code 100 set for private-primary entries.
                // When additionalDataItem is null, nothing is written and the empty string stays.
                noahAction.PublicData = intermediateDataItem.additionalDataItem.Data;
                noahAction.DataFormatCodeStandard = intermediateDataItem.additionalDataItem.DataFormatVersion.ToString(CultureInfo.InvariantCulture);
            }
            // Mirror of the public case, with the version written to DataFormatCodePrivate.
            // Example: a SapphireOasis FittingData Right item (132, public primary, private
            // additional) ends with PublicData and DataFormatCodeStandard from dataItem, and
            // PrivateData and DataFormatCodePrivate from additionalDataItem.
            if (additionalNoahStorage == NoahStorage.nsPrivate && intermediateDataItem.additionalDataItem != null)
            {
                noahAction.PrivateData = intermediateDataItem.additionalDataItem.Data;
                noahAction.DataFormatCodePrivate = intermediateDataItem.additionalDataItem.DataFormatVersion.ToString(CultureInfo.InvariantCulture);
            }

            // True means a payload slot was filled. A mapped entry whose primary storage is
            // nsUnknown, such as 136 for LegacyGenieNet, still returns false, although
            // DataTypeCode was set to 136.
            return noahStorage != NoahStorage.nsUnknown;
        }

        /// <summary>
        /// Rebuilds an intermediate item from an action. Returns null when no mapping matches the
        /// action's module and DataTypeCode, when the mapping's primary storage is nsUnknown, or
        /// when the action's primary data slot is null. On success the new item's data item id and
        /// side come from the mapping key.
        /// </summary>
        internal static IntermediateDataItem ToIntermediateDataItem(INoahAction noahAction)
        {
            // Stays null on every path that lacks a matching mapping or a primary payload.
            IntermediateDataItem? intermediateDataItem = null;

            // The reverse lookup matches the value side only, because the type code alone selects
            // data item and side, and each module and type code pair appears once in the table.
            // Example: PhoenixGenie with 132 resolves to FittingData, Side.Right. PhoenixGenie
            // with 137 resolves to DataLogging, Side.Both, while SapphireOasis with 137 resolves
            // to Side.Right.
            var KeyValuePair = storageLocationMappings.FirstOrDefault(p => p.Value.ModuleId == noahAction.ModuleId && p.Value.NoahType == noahAction.DataTypeCode);
            var oastypeLocation = KeyValuePair.Key;
            var noahTypeLocation = KeyValuePair.Value;

            // Both candidates are built before the mapping is checked. Each one is null when its
            // data slot on the action is null.
            DataProviderItem? privateDataItem = BuildDataItemFromPrivateAction(noahAction);
            DataProviderItem? publicDataItem = BuildDataItemFromPublicAction(noahAction);

            //Build the indermediate item from the storage locations we found
            if (oastypeLocation is not null && noahTypeLocation is not null)
            {
                intermediateDataItem = new IntermediateDataItem();
                // At most one of these two branches assigns dataItem. With nsUnknown neither does,
                // so dataItem stays null and the else branch below returns null.
                if (noahTypeLocation.NoahStorage == NoahStorage.nsPublic)
                {
                    intermediateDataItem.dataItem = publicDataItem;
                }

                if (noahTypeLocation.NoahStorage == NoahStorage.nsPrivate)
                {
                    intermediateDataItem.dataItem = privateDataItem;
                }

                // Also false when the chosen slot was null on the action, for example a
                // private-primary code whose PrivateData is null.
                if (intermediateDataItem.dataItem != null)
                {
                    if (intermediateDataItem.dataItem is DataProviderItem items)
                    {
                        // The builders never set DataId, so it is restored from the mapping key.
                        // The pattern always matches here, because dataItem was just assigned a
                        // DataProviderItem.
                        items.DataId = oastypeLocation.DataItemId;
                    }

                    // Side also comes from the mapping key, while ModuleId and ActionGroup are
                    // copied from the action.
                    intermediateDataItem.side = oastypeLocation.Side;
                    intermediateDataItem.ModuleId = noahAction.ModuleId;
                    intermediateDataItem.ActionGroup = noahAction.ActionGroup;

                    // The additional item is the other candidate, and it is attached only when
                    // that slot on the action is non-null. An empty slot, as ToAction writes when
                    // no additional payload exists, is non-null, so it still yields an attached
                    // item with empty data.
                    if (publicDataItem != null && noahTypeLocation.AdditionalNoahStorage == NoahStorage.nsPublic)
                    {
                        intermediateDataItem.additionalDataItem = publicDataItem;
                        intermediateDataItem.additionalDataItem.DataId = oastypeLocation.DataItemId;
                    }
                    // The table never uses the same storage as both primary and additional, so the
                    // attached item is never the same object as dataItem.
                    if (privateDataItem != null && noahTypeLocation.AdditionalNoahStorage == NoahStorage.nsPrivate)
                    {
                        intermediateDataItem.additionalDataItem = privateDataItem;
                        intermediateDataItem.additionalDataItem.DataId = oastypeLocation.DataItemId;
                    }

                    // The adapter runs only after the item is fully assembled, so it sees data,
                    // ids, side and the additional item. Dependencies are added after it returns.
                    noahTypeLocation.OnAdapterAction(new AdapterInArgs(intermediateDataItem));

                    // Each id is passed to NhaFileHelpers.AddDependencyIfNeeded instead of being
                    // added directly. The outbound path, by contrast, adds every id with Add.
                    foreach (var id in noahAction.Dependencies)
                    {
                        NhaFileHelpers.AddDependencyIfNeeded(intermediateDataItem, id);
                    }
                }
                else
                {
                    // Drops the half-built item, so a missing primary payload yields null rather
                    // than an item without data.
                    intermediateDataItem = null;
                }
            }
            // Null when no mapping matched, since the item is created only inside the mapped
            // branch.
            return intermediateDataItem;
        }

        /// <summary>
        /// Returns null when PublicData is null. Otherwise it copies description, id and creation
        /// date, which the private candidate shares, and parses DataFormatCodeStandard as the
        /// version.
        /// </summary>
        private static DataProviderItem? BuildDataItemFromPublicAction(INoahAction noahAction)
        {
            DataProviderItem? publicDataItem = null;
            // Null check only: an empty string still produces an item.
            if (noahAction.PublicData != null)
            {
                publicDataItem = new DataProviderItem
                {
                    Description = noahAction.Description,
                    Data = noahAction.PublicData,
                    Id = noahAction.Id,
                    CreationDate = noahAction.DateCreated
                };
                // A null or non-integer code yields 0, and parsing never throws. Example: 100
                // gives 100, while an empty string or 1.5 gives 0.
                if (!int.TryParse(noahAction.DataFormatCodeStandard, out var f)) f = 0;
                publicDataItem.DataFormatVersion = f;
            }
            return publicDataItem;
        }

        /// <summary>
        /// Same as the public builder, but reads PrivateData and DataFormatCodePrivate.
        /// </summary>
        private static DataProviderItem? BuildDataItemFromPrivateAction(INoahAction noahAction)
        {
            DataProviderItem? privateDataItem = null;

            if (noahAction.PrivateData != null)
            {
                privateDataItem = new DataProviderItem
                {
                    Description = noahAction.Description,
                    Data = noahAction.PrivateData,
                    Id = noahAction.Id,
                    CreationDate = noahAction.DateCreated
                };
                // Same fallback: an unparsable private format code becomes version 0.
                if (!int.TryParse(noahAction.DataFormatCodePrivate, out var f)) f = 0;
                privateDataItem.DataFormatVersion = f;
            }

            return privateDataItem;
        }

        /// <summary>
        /// Writes the fields every action gets. When a mapping is given, it also writes the type
        /// code, calls the adapter and sets the primary storage's format code. With a null mapping
        /// those steps are skipped. Throws ArgumentException under the same condition as ToAction.
        /// </summary>
        private static void BuildActionFromIntermediateDataItem(IntermediateDataItem intermediateDataItem, NoahTypeLocation? noahTypeLocation, INoahAction noahAction)
        {
            if (intermediateDataItem.dataItem is not DataProviderItem dataItem)
            {
                throw new ArgumentException("IntermediateDataItem.dataItem passed must be of type DataItem", nameof(intermediateDataItem));
            }

            // Every action built here is marked with the string 0.
            noahAction.Removed = "0";

            if (noahTypeLocation is not null)
            {
                // Without a mapping, DataTypeCode keeps whatever value the action already had.
                noahAction.DataTypeCode = noahTypeLocation.NoahType;
            }

            noahAction.Description = dataItem.Description;
            // Reads Id through intermediateDataItem.dataItem, which is the same object as dataItem
            // after the pattern check.
            noahAction.Id = intermediateDataItem.dataItem.Id;
            noahAction.DateCreated = dataItem.CreationDate;
            // Default standard format code. It survives for private-primary and unmapped items
            // unless ToAction later writes an additional public version. Example: a PhoenixOasis
            // FittingData item (private, no additional) leaves with DataFormatCodeStandard 100.
            noahAction.DataFormatCodeStandard = "100";
            noahAction.ModuleId = intermediateDataItem.ModuleId;
            noahAction.ActionGroup = intermediateDataItem.ActionGroup;

            // The adapter runs before the format version is read below, so any change it makes to
            // dataItem.DataFormatVersion is what gets written. A null mapping means no adapter
            // call.
            noahTypeLocation?.OnAdapterAction(new AdapterOutArgs(intermediateDataItem));

            // For private-primary mappings, only the private format code is taken from the item.
            if (noahTypeLocation is not null && noahTypeLocation.NoahStorage == NoahStorage.nsPrivate)
            {
                // The adapter must return DataFormatCodePrivate
                noahAction.DataFormatCodePrivate = dataItem.DataFormatVersion.ToString(CultureInfo.InvariantCulture);
            }

            // For public-primary mappings, this replaces the default 100 with the item's version.
            if (noahTypeLocation is not null && noahTypeLocation.NoahStorage == NoahStorage.nsPublic)
            {
                // The adapter must return DataFormatCodeStandard
                noahAction.DataFormatCodeStandard = dataItem.DataFormatVersion.ToString(CultureInfo.InvariantCulture);
            }

            // Appends every id with Add. Ids already on the action stay, and nothing here removes
            // duplicates.
            foreach (var id in intermediateDataItem.Dependecies)
            {
                noahAction.Dependencies.Add(id);
            }
        }

        /// <summary>
        /// Maps a data type code to a sort rank from 1 to 11. Ranks do not follow numeric order:
        /// 125 ranks 10, after 136 and 137, and 256 ranks last. The keys cover every type code used
        /// in storageLocationMappings plus 1 and 256. A code outside the keys has no rank, and
        /// indexing the dictionary with it throws KeyNotFoundException.
        /// </summary>
        internal static Dictionary<short, int> ActionTypeSortMaping = new()
        {
            { 1,  1 },
            { 126, 2 },
            { 129, 3 }, //oasisSelection
            { 130, 4 }, //oasiseSelection
            { 131, 5 }, //oasisfitting
            { 132, 6 }, //oasisfitting
            { 133, 7 }, //RCprofiles
            { 136, 8 }, //Datalogging
            { 137, 9 }, //Datalogging
            { 125, 10}, //Recd
            { 256, 11}
        };

        /// <summary>
        /// Maps module, data item and side to module, type code, primary storage, additional
        /// storage and adapter. Each value repeats its key's module. Left and Right items use
        /// paired codes (129/130 selection, 131/132 fitting, 136/137 logging), and Both items use
        /// one code (126, 133, 125). Outside SapphireOasis, logging is listed only as Left (136)
        /// and Both (137). An nsUnknown primary means the type converts to no payload, and an
        /// nsUnknown additional means a single payload.
        /// </summary>
        private static Dictionary<OasTypeLocation, NoahTypeLocation?> storageLocationMappings = new()
        {
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.FittingData, Side.Left),         new NoahTypeLocation(ModuleId.SapphireOasis,    131, NoahStorage.nsPublic,  NoahStorage.nsPrivate, NhaFileAdapters.AdaptOasisFitting)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.FittingData, Side.Right),        new NoahTypeLocation(ModuleId.SapphireOasis,    132, NoahStorage.nsPublic,  NoahStorage.nsPrivate, NhaFileAdapters.AdaptOasisFitting)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.SelectionData, Side.Left),       new NoahTypeLocation(ModuleId.SapphireOasis,    129, NoahStorage.nsPublic,  NoahStorage.nsPrivate, NhaFileAdapters.AdaptOasisSelection)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.SelectionData, Side.Right),      new NoahTypeLocation(ModuleId.SapphireOasis,    130, NoahStorage.nsPublic,  NoahStorage.nsPrivate, NhaFileAdapters.AdaptOasisSelection)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.DataLogging, Side.Left),        new NoahTypeLocation(ModuleId.SapphireOasis,    136, NoahStorage.nsPrivate, NoahStorage.nsPublic,  NhaFileAdapters.AdaptOasisDefault)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.DataLogging, Side.Right),        new NoahTypeLocation(ModuleId.SapphireOasis,    137, NoahStorage.nsPrivate, NoahStorage.nsPublic,  NhaFileAdapters.AdaptOasisDefault)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.ClientProfile, Side.Both),       new NoahTypeLocation(ModuleId.SapphireOasis,    126, NoahStorage.nsPrivate, NoahStorage.nsPublic,  NhaFileAdapters.AdaptOasisDefault)},
                { new OasTypeLocation(ModuleId.SapphireOasis, DataItemId.RemoteControl, Side.Both),       new NoahTypeLocation(ModuleId.SapphireOasis,    133, NoahStorage.nsPublic,  NoahStorage.nsUnknown, NhaFileAdapters.AdaptOasisDefault)},

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic,  null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic,  null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),   new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    137, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieNet,    133, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),      new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),      new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown,  NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),      new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie, Galmeria.Office.DataProvider.DataItemId.InSituRECDMeasurement, Galmeria.Office.DataProvider.Side.Both), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.GenesisGenie,    125, NoahStorage.nsPrivate, NoahStorage.nsUnknown,  NhaFileAdapters.AdaptGenesisDefault)},

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),          new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie, Galmeria.Office.DataProvider.DataItemId.InSituRECDMeasurement, Galmeria.Office.DataProvider.Side.Both),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenie,    125, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),          new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixOasis,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),          new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixEXPRESSfit,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),          new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixLanmeRix,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic,  null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic,  null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both), new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    137, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenieDefault)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.LegacyGenieMedical,    133, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},

                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Left),          new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    131, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.FittingData, Galmeria.Office.DataProvider.Side.Right),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    132, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Left),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    129, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.SelectionData, Galmeria.Office.DataProvider.Side.Right),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    130, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Left),         new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    136, NoahStorage.nsUnknown, NoahStorage.nsUnknown, null)},
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.DataLogging, Galmeria.Office.DataProvider.Side.Both),        new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    137, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.ClientProfile, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    126, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.RemoteControl, Galmeria.Office.DataProvider.Side.Both),       new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    133, NoahStorage.nsPrivate, NoahStorage.nsPublic, NhaFileAdapters.AdaptGenesisDefault) },
                { new OasTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical, Galmeria.Office.DataProvider.DataItemId.InSituRECDMeasurement, Galmeria.Office.DataProvider.Side.Both),  new NoahTypeLocation(Galmeria.Office.DataProvider.ModuleId.PhoenixGenieMedical,    125, NoahStorage.nsPrivate, NoahStorage.nsUnknown, NhaFileAdapters.AdaptGenesisDefault) },
        };
    }
}
