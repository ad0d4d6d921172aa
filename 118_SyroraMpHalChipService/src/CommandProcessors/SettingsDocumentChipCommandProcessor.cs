/*
 * Handles settings-document commands in three modes, chosen by ProcessCommandAsync from the
 * command's Action. Read resolves every variable linked from the supplied XML, reads them from the
 * chip in one batch and writes their values back into the document as primValue attributes.
 * ReadCached exports settings from the execution context's cache with no chip access. Write
 * imports the document into the memory map and writes every variable that holds a value to NVRAM
 * or SPI RAM. Before an NVRAM write, the application id, version and a last-update timestamp are
 * placed first in the batch. Each path returns a new SettingsDocumentChipCommand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class SettingsDocumentChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(SettingsDocumentChipCommand);

        internal override Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams,
            ChipCommand chipCommand)
        {
            // The cast throws InvalidCastException if a command of another type is passed in.
            var settingsDocumentChipCommand = (SettingsDocumentChipCommand)chipCommand;
            switch (settingsDocumentChipCommand.Action)
            {
                case MemoryAction.Read:
                    return ReadSettings(commandParams, settingsDocumentChipCommand);
                case MemoryAction.ReadCached:
                    return Task.FromResult(ReadSettingsFromChipCache(commandParams));
                case MemoryAction.Write:
                    return WriteSettings(commandParams, settingsDocumentChipCommand);
                default:
                    // Any action other than Read, ReadCached or Write is rejected here.
                    throw new ArgumentOutOfRangeException(nameof(chipCommand), "Action not recognized");
            }
        }

        private static async Task<ChipCommand> ReadSettings(CommandProcessorParamsOperation context,
            SettingsDocumentChipCommand settingsDocumentChipCommand)
        {
            var doc = XDocument.Parse(settingsDocumentChipCommand.SettingsDocument);
            var variableDictionary = new Dictionary<IVariable, XElement>();
            if (settingsDocumentChipCommand.Action == MemoryAction.Read)
            {
                // collect variables from the map
                foreach (var element in doc.Descendants("variable"))
                {
                    // A variable element without a link attribute makes Value throw
                    // NullReferenceException. Every "#subsystem." occurrence is removed, so
                    // "#subsystem.a.b" is resolved as "a.b".
                    var variableKey = element.Attribute("link").Value;
                    variableKey = variableKey.Replace("#subsystem.", "");
                    var xVar = context.MemoryMapContainer.SelectVariable(variableKey);
                    // The indexer overwrites, so if two elements resolve to an equal variable key,
                    // only the later element is kept and gets a primValue.
                    variableDictionary[xVar] = element;
                }
            }

            // All collected variables are read in one call before any formatting, so the loop
            // below formats the values just read.
            await context.ExecutionContext.ReadAsync(variableDictionary.Keys.ToArray()).ConfigureAwait(false);

            foreach (var variableElementPair in variableDictionary)
            {
                var variable = variableElementPair.Key;
                var element = variableElementPair.Value;
                // The dimension count picks the text form: 0 gives a single number, 1 a bracketed
                // list, 2 a list of bracketed rows, and more throws.
                if (variable.Dimensions.Length == 0)
                {
                    // Scalar
                    element.SetAttributeValue("primValue",
                        variable.ToPrimValue().ToString("0.0###########").Replace(",", "."));
                }
                else if (variable.Dimensions.Length == 1)
                {
                    // Array
                    var value = "";
                    // Each number is formatted with one to twelve decimals in the current culture,
                    // and a comma decimal separator is turned into a dot; for example 2 gives
                    // "2.0" and 0.25 gives "0.25".
                    foreach (var doubl in variable.ToPrimList())
                    {
                        // Each value is followed by a comma, so [1, 2.5] builds "1.0,2.5," here.
                        value += $"{doubl:0.0###########}".Replace(",", ".") + ",";
                    }

                    // Drops the trailing comma. An empty list makes this Remove(-1, 1), which
                    // throws ArgumentOutOfRangeException.
                    value = value.Remove(value.Length - 1, 1);
                    // Wraps the list in brackets, giving "[1.0,2.5]" for the example above.
                    element.SetAttributeValue("primValue", $"[{value}]");
                }
                else if (variable.Dimensions.Length == 2)
                {
                    // Table
                    var table = variable.ToPrimTable();
                    // The row count comes from dimension 0 of the table and the column count from
                    // dimension 1.
                    var rowArray = new double[table.GetLength(0)][];
                    var colArray = table.GetLength(1);
                    var list = "";
                    for (var i = 0; i < rowArray.Length; i++)
                    {
                        list += "[";
                        for (var j = 0; j < colArray; j++)
                        {
                            list += $"{table[i, j]:0.0###########}".Replace(",", ".") + ",";
                        }

                        // Strips the comma after the last value of the row, then closes the row
                        // with "]," so rows are separated by commas.
                        list = list.Remove(list.Length - 1, 1);
                        list += "],";
                    }

                    // Trims the comma after the last row. A 2x2 table {{1,2},{3,4}} ends as
                    // "[[1.0,2.0],[3.0,4.0]]".
                    list = list.Remove(list.Length - 1, 1);
                    element.SetAttributeValue("primValue", $"[{list}]");
                }
                else
                {
                    // A variable with three or more dimensions aborts the whole read, and no
                    // document is returned.
                    throw new ChipServiceException(ErrorId.Unknown,
                        false,
                        string.Format(CultureInfo.InvariantCulture,
                            "RuntimeMetax variable has unexpected length {0}",
                            variable.Dimensions.Length));
                }
            }

            // The parsed document is a separate copy, so the incoming command's text is left
            // unchanged and the result goes into a new command.
            var returnCmd = new SettingsDocumentChipCommand();
            returnCmd.SettingsDocument = doc.ToString();
            return returnCmd;
        }

        private static ChipCommand ReadSettingsFromChipCache(CommandProcessorParamsOperation context)
        {
            // The values come from the cache, not the chip, so they are only as current as that
            // cache.
            var cache = context.ExecutionContext.GetCache();
            var doc = cache.ExportSettings(true);
            var returnCmd = new SettingsDocumentChipCommand();
            returnCmd.SettingsDocument = doc.ToString();
            return returnCmd;
        }

        private static async Task<ChipCommand> WriteSettings(CommandProcessorParamsOperation context,
            SettingsDocumentChipCommand settingsDocumentChipCommand)
        {
            // Importing first sets the document's values on the map's variables, which lets the
            // HasValue filter below select what to write.
            context.MemoryMapContainer.ImportSettings(
                XDocument.Parse(settingsDocumentChipCommand.SettingsDocument));

            var ramVariables = new List<IEnumerable<IVariable>>();
            var nvramVariables = new List<IEnumerable<IVariable>>();
            // Grouping is by the full MemoryTypes flag combination, so a group can carry several
            // flags.
            var groupedVariables = context.MemoryMapContainer
                .Where(v => v.HasValue())
                .GroupBy(v => v.MemoryTypes);

            foreach (var group in groupedVariables)
            {
                // A group with RamSpi is written to RAM even if it also has Nvram. A group with
                // neither flag is not written at all.
                if (group.Key.HasFlag(MemoryTypes.RamSpi))
                    ramVariables.Add(group);
                else if (group.Key.HasFlag(MemoryTypes.Nvram))
                    nvramVariables.Add(group);
            }

            if (nvramVariables.Any())
            {
                // The application data is inserted at index 0, so it goes at the front of the same
                // NVRAM batch. It is only written when at least one NVRAM group exists.
                var applicationData = CollectHiidApplicationData(context);
                nvramVariables.Insert(0, applicationData);
                await context.ExecutionContext.WriteNvramAsync(nvramVariables
                    .SelectMany(v => v)
                    .ToArray()).ConfigureAwait(false);
            }

            if (ramVariables.Any())
            {
                // RAM is written after NVRAM, passing 0 as the first argument.
                await context.ExecutionContext
                    .WriteRamAsync(0, ramVariables.SelectMany(v => v).ToArray()).ConfigureAwait(false);
            }

            // The Write result carries no settings document.
            return new SettingsDocumentChipCommand();
        }

        /// <summary>
        /// Sets the application id and version from the session data, and sets the last-update
        /// field to the current time. Returns the three staging variables in that order.
        /// </summary>
        private static IEnumerable<IVariable> CollectHiidApplicationData(CommandProcessorParamsOperation context)
        {
            var sessionData = context.MediumSession.SessionData;
            var myVariableList = new List<IVariable>();

            // Set ApplicationId
            var varApplicationId =
                context.MemoryMapContainer.SelectVariable("hiid_pack.application_staging_xble.ApplicationId");
            varApplicationId.SetPrimValue(sessionData.ApplicationId);
            myVariableList.Add(varApplicationId);

            var varApplicationVersion =
                context.MemoryMapContainer.SelectVariable("hiid_pack.application_staging_xble.ApplicationVersion");
            // The version is turned into a list of values by HiidConverter before it is stored as
            // a prim list.
            varApplicationVersion.SetPrimList(HiidConverter.VersionToPrimList(sessionData.ApplicationVersion).ToDoubleArray());
            myVariableList.Add(varApplicationVersion);

            var varLastUpdate =
                context.MemoryMapContainer.SelectVariable(
                    "hiid_pack.application_staging_xble.ApplicationLastUpdate");
            // Uses local time, so each write stamps the moment of the write in HiidConverter's
            // small date-time form.
            var date = DateTime.Now;
            var time = HiidConverter.DateTimeToSmallDateTime(date);
            varLastUpdate.SetPrimList(time.ToDoubleArray());
            myVariableList.Add(varLastUpdate);

            return myVariableList;
        }
    }
}
