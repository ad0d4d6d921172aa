/*
 * Translates command parameters between a raw, key-indexed form and a name-keyed form described by
 * metadata, which is fetched through separate commands and cached. The caller gets commands for
 * metadata not yet cached from CreateCommandsForUncachedInputMetadata or
 * CreateCommandsForUncachedOutputMetadata, runs them elsewhere, and passes their results to
 * AddMetadataToCache. Only then can the Handle methods run, since they read the cache by indexer
 * and throw on a missing entry. On input, name-keyed dictionaries are separated back into raw
 * values and names become integer keys; on output, raw values are wrapped with names, labels, enum
 * text and known tags. The cache is the only mutable state and lasts until Clear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal class UtlMetadataHandler
    {
        /// <summary>
        /// Builds the commands that fetch metadata; used only by the two CreateCommandsForUncached
        /// methods.
        /// </summary>
        private readonly IHICommandEventFactory hiCommandEventFactory;
        /// <summary>
        /// Null when LoggerProvider has no instance, which is why every log call is
        /// null-conditional.
        /// </summary>
        private readonly ILogger? logger;
        /// <summary>
        /// Keys inside each metadata parameter entry: name gives the readable key, value holds the
        /// payload in combined form, labels gives vector or matrix labels, and emap maps raw enum
        /// text to display text.
        /// </summary>
        private readonly string nameTag = "name";
        private readonly string valueTag = "value";
        private readonly string labelsTag = "labels";
        private readonly string enumTag = "emap";

        /// <summary>
        /// Metadata tags copied as they are into each combined output parameter. It can use
        /// scopeTag although that is declared further down, because a const is resolved at compile
        /// time.
        /// </summary>
        private static readonly string[] knownTags = new string[]
        {
            scopeTag
        };

        /// <summary>
        /// Metadata results keyed by the prefixed metadata name, each a dictionary of parameter
        /// entries keyed by raw parameter key. Filled by AddMetadataToCache and emptied by Clear.
        /// </summary>
        internal readonly Dictionary<string, object> metadataValueCache = new Dictionary<string, object>();

        public UtlMetadataHandler(IHICommandEventFactory hICommandEventFactory)
        {
            hiCommandEventFactory = hICommandEventFactory;
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public void HandleInputParametersWithMetadata(IEnumerable<IHICommand>? commands)
        {           
            if (commands == null || !commands.Any(c => c.HasInputMetadata))
            {
                return;
            }
            foreach (var command in commands.Where(c => c.HasInputMetadata))
            {
                // ToArray iterates over a copy, so SetInput can write into the inputs while the
                // loop runs.
                foreach (var input in command.Input.ToArray())
                {
                    var inputName = input.Key;
                    var value = input.Value;
                    if (TryGetMetadataOperationNameForParameter(command, inputName, out var metadataName))
                    {
                        // The declared type decides the conversion: a dictionary value is
                        // separated from its combined form, an int target takes an int as it is or
                        // a name string through NameToInt, and anything else throws
                        // ArgumentException. A dictionary target with a non-dictionary value also
                        // falls to the final branch and throws.
                        var targetType = command.InputParameterDefinitions[inputName];
                        if (targetType == typeof(Dictionary<string, object>) && value.GetType() == typeof(Dictionary<string, object>))
                        {
                            value = SeparateValueAndMetadata(value, metadataName, command.Name, inputName);
                        }
                        else if (targetType == typeof(int))
                        {
                            if(value.GetType() == typeof (string))
                            {
                                // Example: with cached metadata {"3": {"name": "Temp"}}, "Temp"
                                // becomes 3.
                                value = NameToInt(value, metadataName);
                            }
                            else if (value.GetType() != typeof(int))
                            {
                                var message = $"Invalid combination of source and target type for {command.Name}. Source type: {value.GetType()}. Target type: {targetType}";
                                logger?.Error(message);
                                throw new ArgumentException(message); 
                            }
                        }
                        else
                        {
                            var message = $"Invalid combination of source and target type for {command.Name}. Source type: {value.GetType()}. Target type: {targetType}. Source value: {System.Text.Json.JsonSerializer.Serialize(value)}";
                            logger?.Error(message);
                            throw new ArgumentException(message);
                        }
                    }
                    // Inputs without metadata are written back unchanged, so every input passes
                    // through SetInput.
                    command.SetInput(inputName, value);
                }
            }           
        }

        public void HandleOutputParametersWithMetadata(IEnumerable<IHICommand>? commands)
        {
            if (commands == null || !commands.Any(c => c.HasOutputMetadata))
            {
                return;
            }

            foreach (var command in commands.Where(c => c.HasOutputMetadata))
            {
                foreach (var output in command?.Output.ToArray() ?? Array.Empty<KeyValuePair<string, object>>())
                {
                    var outputName = output.Key;
                    var value = output.Value;
                    // Unlike the input path there is no type check; when the cached metadata is
                    // not null, CombineValueAndMetadata casts the value to a dictionary and throws
                    // InvalidCastException if it is not one.
                    if (TryGetMetadataOperationNameForParameter(command, outputName, out var metadataName))
                    {
                        value = CombineValueAndMetadata(value, metadataName, command.Name, outputName);
                    }
                    command.SetOutput(outputName, value);
                }               
            }
        }

        public IEnumerable<IHICommand> CreateCommandsForUncachedInputMetadata(IEnumerable<IHICommand>? commands)
        {
            if (commands == null || !commands.Any(c => c.HasInputMetadata))
            {
                return Array.Empty<IHICommand>();
            }

            // A set, so parameters sharing one metadata name, even across commands, yield only one
            // fetch command. All commands are scanned; TryGetMetadata does the filtering.
            var metadataNames = new HashSet<string> ();
            foreach (var command in commands)
            {
                foreach (var input in command.Input)
                {
                    // Already cached names are skipped, so after Clear every name is requested
                    // again.
                    if (TryGetMetadataOperationNameForParameter(command, input.Key, out string? metadata) && !metadataValueCache.ContainsKey(metadata))
                    {
                        metadataNames.Add(metadata);
                    }
                }
            }
            return metadataNames.Select(c => hiCommandEventFactory.CreateCommand(c)).ToArray();
        }

        public IEnumerable<IHICommand> CreateCommandsForUncachedOutputMetadata(IOperation operation)
        {
            // Only UTL operations carry a parent command; any other operation gets no metadata
            // commands.
            if (operation is not UtlOperation utlOperation
                || !utlOperation.ParentHiCommand.HasOutputMetadata)
            {
                return Array.Empty<IHICommand>();
            }

            var metadataNames = new HashSet<string>();
            // Works from the declared output definitions, which exist whether or not any output
            // values have been set.
            foreach (var output in utlOperation.ParentHiCommand.OutputParameterDefinitions)
            {
                if (TryGetMetadataOperationNameForParameter(utlOperation.ParentHiCommand, output.Key, out string? metadata) && !metadataValueCache.ContainsKey(metadata))
                {
                    metadataNames.Add(metadata);
                }
            }
            return metadataNames.Select(c => hiCommandEventFactory.CreateCommand(c)).ToArray();
        }

        public void AddMetadataToCache(IEnumerable<IHICommand>? metadataCommands)
        {
            if (metadataCommands == null || !metadataCommands.Any())
            {
                return;
            }
            foreach (var metadataResultCommand in metadataCommands)
            {
                // Each metadata command must return exactly one output, its whole metadata
                // dictionary. Zero or several outputs throw InvalidDataException; commands earlier
                // in the sequence stay cached.
                if (metadataResultCommand.Output.Count != 1)
                {
                    string errString = metadataResultCommand.Output.Count == 0 ? "UTL " + metadataResultCommand.Name + ". No metadata returned as expected" : $"UTL {metadataResultCommand.Name}. Multiple outputs found on command, there can be only one. Outputs: [{string.Join(",", metadataResultCommand.Output.Keys)}]";
                    logger?.Debug(errString);
                    throw new InvalidDataException(errString);
                }
                var metadataOutputParameter = metadataResultCommand.Output.Single();
                // Stored under the command name, which must equal the prefixed name the Handle
                // methods look up; an existing entry is overwritten.
                metadataValueCache[metadataResultCommand.Name] = metadataOutputParameter.Value;
                logger?.Debug(() => $"UTL {metadataResultCommand.Name}. Added Metadata: {metadataResultCommand.Name}.{metadataOutputParameter.Key}: {System.Text.Json.JsonSerializer.Serialize(metadataOutputParameter.Value)}");
            }
        }

        public void Clear()
        {
            // After clearing, the Handle methods throw on lookup until the cache is refilled.
            metadataValueCache.Clear();
        }

        private bool TryGetMetadataOperationNameForParameter(IHICommand command, string outputName, out string? metadataOperationName)
        {
            // Prefixes the metadata name with the first dot-separated part of the command name:
            // command "A.Read" with metadata "Units" gives "A.Units". A name without a dot is used
            // whole as the prefix.
            if (command.TryGetMetadata(outputName, out metadataOperationName))
            {
                var eusVariant = command.Name.Split('.').First();
                metadataOperationName = $"{eusVariant}.{metadataOperationName}";
                return true;
            }
            return false;
        }



        internal object SeparateValueAndMetadata(object combinedValue, string metadataName, string commandName, string valueName)
        {
            // Returns the value untouched when any argument is missing or the value is not a
            // dictionary. The cache indexer throws KeyNotFoundException if the metadata was never
            // added.
            if (combinedValue == null || string.IsNullOrEmpty(metadataName) || string.IsNullOrEmpty(commandName) || string.IsNullOrEmpty(valueName) || combinedValue is not Dictionary<string, object>)
            {
                return combinedValue;
            }       
            logger?.Debug(() => "Metadata name: " + metadataName);
            var metadataValue = metadataValueCache[metadataName];
            var separatedValue = SeparateValueAndMetadata(combinedValue, metadataValue);
            logger?.Debug(() => $"UTL Operation. Metadata and Value: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(combinedValue)}");
            logger?.Debug(() => $"UTL Operation. Metadata: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(metadataValue)}");
            logger?.Debug(() => $"UTL Operation. Value: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(separatedValue)}");
            return separatedValue;
        }

        /// <summary>
        /// Turns a name-keyed dictionary of entries holding "value" into a dictionary keyed by the
        /// metadata parameter keys. Metadata entries whose name is absent from the input are left
        /// out of the result, and input names no metadata entry mentions are only logged.
        /// </summary>
        private object SeparateValueAndMetadata(object combined, object metadata)
        {
            if (combined == null || metadata == null)
            {
                return combined;
            }
            var separated = new Dictionary<string, object>();
            var combinedDict = (Dictionary<string, object>)combined;
            var metadataDict = (Dictionary<string, object>)metadata;

            // Names still in this list after the loop matched no metadata entry.
            var keys = combinedDict.Keys.ToList();
            foreach (KeyValuePair<string, object> metadataParameter in metadataDict)
            {
                var metadataParameterItems = (Dictionary<string, object>)metadataParameter.Value;
                var separatedParameter = new Dictionary<string, object>();
                // An entry without a name tag yields a null key, and ContainsKey then throws
                // ArgumentNullException.
                KeyValuePair<string, object> metadataName = metadataParameterItems.FirstOrDefault(mp => mp.Key == nameTag);
                if (combinedDict.ContainsKey((string)metadataName.Value))
                {
                    keys.Remove((string)metadataName.Value);
                    var combinedParameter = combinedDict[(string)metadataName.Value] as Dictionary<string, object> ?? throw new NoNullAllowedException("Properties not found");
                    object? combinedMap;
                    // The emap goes from raw text to display text, so it is reversed for lookup:
                    // {"0":"Off","1":"On"} becomes {"Off":"0","On":"1"}. Two raw values with the
                    // same display text make ToDictionary throw.
                    if (metadataParameterItems.TryGetValue(enumTag, out combinedMap))
                    {
                        //Create a reversed emap
                        combinedMap = (combinedMap as Dictionary<string, object>)!.ToDictionary(x => x.Value, x => x.Key);
                    }
                    // The stored value decides the shape: a dictionary of dictionaries is a
                    // matrix, a dictionary of plain values a vector, anything else a single value.
                    var combinedValue = combinedParameter[valueTag];
                    //matrix
                    if (combinedValue is Dictionary<string, object> rows)
                    {
                        // For a matrix this is a pair of row and column label arrays; for a vector
                        // a flat label array.
                        var labels = metadataParameterItems[labelsTag] as object[];
                        // A matrix is told apart from a vector only by its first row. An empty
                        // rows dictionary is taken as a vector.
                        if (rows.FirstOrDefault().Value is Dictionary<string, object>)
                        {
                            //multiple columns
                            separatedParameter.Add(valueTag, GetSeparatedMatrix(labels, rows, (Dictionary<object, string>?)combinedMap));
                        }
                        else
                        {
                            //single column
                            try
                            {
                                separatedParameter.Add(valueTag, GetSeparatedVector(labels, rows, (Dictionary<object, string>?)combinedMap));
                            }
                            catch (Exception ex)
                            {
                                // Logs expected against received labels and rethrows, so the
                                // original exception type, such as KeyNotFoundException for a
                                // missing label, is kept.
                                var expectedLabels = string.Join(", ", labels); // Flatten labels for logging
                                var actualLabels = string.Join(", ", rows.Keys); // Get column names from dictionary

                                logger?.Error($"GetSeparatedVector failed for '{metadataParameterItems[nameTag]}': {ex.Message}. " +
                                    $"Expected array length: {labels.Length}. Actual array length: {rows.Keys.Count}. " +
                                    $"Expected labels: [{expectedLabels}]. Actual labels: [{actualLabels}]");
                                throw;
                            }
                        }
                    }
                    else
                    {
                        //single value
                        separatedParameter.Add(valueTag, CombinedToRaw(combinedValue, (Dictionary<object, string>?)combinedMap));
                    }

                    // The result is keyed by the metadata parameter key, not by the name,
                    // reversing the combine step.
                    separated.Add(metadataParameter.Key, separatedParameter[valueTag]);
                }
            }
            // Input names that matched no metadata are dropped from the result after this warning.
            if (keys.Any())
            {
                var keyString = string.Join(", ", keys.ToArray());
                logger?.Warn("Invalid EUS names, not found in metadata: " + keyString);
            }
            return separated;
        }

        /// <summary>
        /// Reads rows and columns in label order, so the output follows the metadata whatever order
        /// the input has. Example: labels [["r0","r1"],["c0","c1"]] with input
        /// {"r1":{"c0":3,"c1":4},"r0":{"c0":1,"c1":2}} gives [[1,2],[3,4]]. A missing row or column
        /// label throws KeyNotFoundException; extra input rows or columns are ignored.
        /// </summary>
        private object[] GetSeparatedMatrix(IReadOnlyList<object> labels, IReadOnlyDictionary<string, object> combined, Dictionary<object, string>? enumMap)
        {
            var jagged = new List<object>();
            var rowLabels = labels[0] as object[] ?? throw new NoNullAllowedException("rowLabels cannot be null");
            var columnLabels = labels[1] as object[] ?? throw new NoNullAllowedException("columnLabels cannot be null");
            foreach (var rowLabel in rowLabels)
            {
                var row = combined[(string)rowLabel] as Dictionary<string, object> ?? throw new NoNullAllowedException("rowValues cannot be null");
                var rowValues = columnLabels.Select(label => row[(string)label]);
                if (enumMap == null)
                {
                    jagged.Add(rowValues.ToArray());
                }
                else
                {
                    jagged.Add(rowValues.Select(x => CombinedToRaw(x, enumMap)).ToArray());
                }
            }
            return jagged.ToArray();
        }

        private object[] GetSeparatedVector(object[] labels, IReadOnlyDictionary<string, object> combined, Dictionary<object, string>? enumMap)
        {
            // Same label-ordered read for a single column; extra input keys are ignored and a
            // missing label throws KeyNotFoundException, which the caller logs.
            var values = labels.Select(label => combined[(string)label]).ToArray();
            if (enumMap == null)
            {
                return values;
            }
            return values.Select(x => CombinedToRaw(x, enumMap)).ToArray();
        }

        /// <summary>
        /// With an emap, maps display text back to the raw number: with {"On":"1"}, "On" becomes 1.
        /// Text missing from the map, or a mapped value that is not an integer string, throws after
        /// logging.
        /// </summary>
        private object CombinedToRaw(object combinedValue, Dictionary<object, string>? enumMap)
        {
            if (enumMap == null)
            {
                return combinedValue;
            }
            try
            {
                return int.Parse(enumMap[combinedValue]);
            }
            catch
            {
                logger?.Error($"Enum error. Enum value: '{combinedValue}' not found in emap: [ {string.Join(", ", enumMap.Keys)} ]");
                throw;
            }
        }

        /// <summary>
        /// Finds the metadata key whose entry carries a matching name and parses that key as the
        /// integer. The comparison is exact and case-sensitive, and the first match in enumeration
        /// order wins. No match throws ArgumentException; an uncached metadataName throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        internal object NameToInt(object name, string metadataName)
        {
            if (name == null || string.IsNullOrEmpty(metadataName) || name is not string)
            {
                return name;
            }
            var metadataValue = metadataValueCache[metadataName] as Dictionary<string, object>;
            logger?.Debug(() => $"Looking for Name: {name} in Metadata: {metadataName}");
            logger?.Debug(() => "Metadata: " + System.Text.Json.JsonSerializer.Serialize(metadataValue));

            foreach (var item in metadataValue)
            {
                var properties = item.Value as Dictionary<string, object>;
                if (properties!.TryGetValue(nameTag, out var value) && name.Equals(value))
                {
                    return int.Parse(item.Key);
                }
            }

            var message = $"Name: {name} not found in metadata";
            logger?.Error(message);
            throw new ArgumentException(message);
        }

        private const string scopeTag = "scope";

        /// <summary>
        /// Wraps a raw output value with its cached metadata, returning the value unchanged when
        /// any argument is missing. An uncached metadataName makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        internal object CombineValueAndMetadata(object value, string metadataName, string commandName, string valueName)
        {
            if (value == null || string.IsNullOrEmpty(metadataName) || string.IsNullOrEmpty(commandName) || string.IsNullOrEmpty(valueName))
            {
                return value;
            }
            var metadataValue = metadataValueCache[metadataName];
            var combinedValue = CombineValueAndMetadata(value, metadataValue);
            logger?.Debug(() => $"UTL Operation. Value: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(value)}");
            logger?.Debug(() => $"UTL Operation. Metadata: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(metadataValue)}");
            logger?.Debug(() => $"UTL Operation. Metadata and Value: {commandName}.{valueName}: {System.Text.Json.JsonSerializer.Serialize(combinedValue)}");
            return combinedValue;
        }

        /// <summary>
        /// Builds the combined form keyed by each metadata entry's name, with the converted value
        /// under "value" plus any known tags. Example: raw {"0": 1} with metadata {"0":
        /// {"name":"Mode","emap":{"1":"On"},"scope":"x"}} gives {"Mode":
        /// {"value":"On","scope":"x"}}. Metadata entries with no raw value are skipped; raw keys
        /// without metadata are added afterwards under generated names.
        /// </summary>
        internal object CombineValueAndMetadata(object? value, object? metadata)
        {
            if (value == null || metadata == null)
            {
                return value;
            }
            var combined = new Dictionary<string, object>();
            var valueDict = (Dictionary<string, object>)value;
            var metadataDict = (Dictionary<string, object>)metadata;

            foreach (var metadataParameter in metadataDict)
            {
                var metadataParameterItems = (Dictionary<string, object>)metadataParameter.Value;
                var combinedParameter = new Dictionary<string, object>();
                if (valueDict.ContainsKey(metadataParameter.Key))
                {
                    // emap stays null when absent, and the builders then pass values through
                    // unchanged.
                    metadataParameterItems.TryGetValue(enumTag, out var emap);
                    var eusParameterValue = valueDict[metadataParameter.Key];
                    if (eusParameterValue is object[] eusParameterValueArray)
                    {
                        var parameterLabels = metadataParameterItems[labelsTag] as object[];
                        //single value
                        if (eusParameterValueArray.First() is not Array)
                        {
                            try
                            {
                                // A value array shorter than its labels throws
                                // IndexOutOfRangeException, which is logged with both lengths and
                                // rethrown; extra values are dropped.
                                combinedParameter.Add(valueTag, GetCombinedVector(parameterLabels!, eusParameterValueArray, (Dictionary<string, object>?)emap));
                            }
                            catch (Exception ex)
                            {
                                logger?.Error($"GetCombinedVector failed for '{metadataParameterItems[nameTag]}': {ex.Message}. " +
                                    $"Expected array length: {parameterLabels!.Length}. Actual array length: {eusParameterValueArray.Length}");
                                throw;
                            }
                        }
                        //multi value
                        else
                        {
                            combinedParameter.Add(valueTag, GetCombinedMatrix(parameterLabels!, eusParameterValueArray, (Dictionary<string, object>?)emap));
                        }
                    }
                    else
                    {
                        combinedParameter.Add(valueTag, RawToCombined(eusParameterValue, (Dictionary<string, object>?)emap));
                    }
                    foreach (var knownTag in metadataParameterItems.Where(mp => knownTags.Contains(mp.Key)))
                    {
                        combinedParameter.Add(knownTag.Key, knownTag.Value);
                    }
                    // Two metadata entries with the same name make Add throw ArgumentException.
                    var combinedKeyName = (string)metadataParameterItems[nameTag];
                    combined.Add(combinedKeyName, combinedParameter);
                }
            }
            // Runs after the named entries so raw keys unknown to the metadata still appear in the
            // output.
            AddValuesWithNoMetadata(valueDict, metadataDict, combined);
            return combined;
        }

        /// <summary>
        /// Looks up the raw value's text in the emap: raw 1 becomes "1", then its display text.
        /// Text missing from the map, or a null raw value, throws after logging.
        /// </summary>
        private object? RawToCombined(object? rawValue, Dictionary<string, object>? enumMap)
        {
            if (enumMap == null)
            {
                return rawValue;
            }
            try
            {
                return enumMap[rawValue!.ToString()!];
            }
            catch
            {
                logger?.Error($"Enum error. Raw value: '{rawValue}' not found in emap: [ {string.Join(", ", enumMap.Keys)} ]");
                throw;
            }
        }

        /// <summary>
        /// The row count comes from the row labels and the column count from the column labels;
        /// values must have at least that many rows and columns, and extras are ignored. The emap
        /// is applied to a whole row before it is labelled, and labels become keys through
        /// ToString.
        /// </summary>
        private Dictionary<string, object> GetCombinedMatrix(object[] labels, object[] values, Dictionary<string, object>? enumMap)
        {
            var rows = new Dictionary<string, object>();
            var rowLabels = labels[0] as object[];
            var columnLabels = labels[1] as object[];

            for (int i = 0; i < rowLabels!.GetLength(0); i++)
            {
                var valuesDictionary = new Dictionary<string, object>();
                var row = values[i] as object[];
                if (enumMap != null)
                {
                    row = row!.Select(x => RawToCombined(x, enumMap)).ToArray();
                }
                for (int j = 0; j < columnLabels!.Length; j++)
                {
                    valuesDictionary.Add(columnLabels[j]!.ToString()!, row![j]!);
                }
                rows.Add(rowLabels[i]!.ToString()!, valuesDictionary);
            }
            return rows;
        }

        /// <summary>
        /// Pairs each label with the value at the same index, so the labels set the length.
        /// Example: labels ["a","b"] and values [5,6] give {"a":5,"b":6}.
        /// </summary>
        private Dictionary<string, object> GetCombinedVector(object[] labels, object[] values, Dictionary<string, object>? enumMap)
        {
            var row = new Dictionary<string, object>();
            if (enumMap == null)
            {
                for (int j = 0; j < labels.Length; j++)
                {
                    row.Add((string)labels[j], values[j]);
                }
            }
            else
            {
                for (int j = 0; j < labels.Length; j++)
                {
                    row.Add((string)labels[j], RawToCombined(values[j], enumMap)!);
                }
            }
            return row;
        }

        private void AddValuesWithNoMetadata(Dictionary<string, object> value, Dictionary<string, object> metadata, Dictionary<string, object> combined)
        {
            // Raw keys absent from the metadata get generated names and labels: key "7" holding
            // [[1,2],[3,4]] becomes "value-7" with value
            // {"row-0":{"column-0":1,"column-1":2},"row-1":{"column-0":3,"column-1":4}}, and a
            // flat array gets labels "array-0", "array-1" and so on.
            var noMetadataValueNames = value.Keys.Except(metadata.Keys);
            foreach (var noMetadataValueName in noMetadataValueNames)
            {
                var noMetadataValue = value[noMetadataValueName];
                var combinedParameter = new Dictionary<string, object>();
                if (noMetadataValue is object[] noMetadataValueArray)
                {
                    // An empty array is not taken as a matrix; it becomes an empty vector.
                    if (noMetadataValueArray.FirstOrDefault() is Array)
                    {
                        object[] rows = noMetadataValueArray;
                        var rowLabels = CreateLabelArray(rows.Length,  "row-");
                        // The column count is taken from the first row, so each later row must be
                        // at least as long.
                        object[] columns = rows.First() as object[];
                        var columnLabels = CreateLabelArray(columns.Length, "column-");
                        var labels = new object[] { rowLabels, columnLabels };

                        combinedParameter.Add(valueTag, GetCombinedMatrix(labels, rows, null));
                    }
                    else
                    {
                        var parameterLabels = CreateLabelArray(noMetadataValueArray.Length, "array-");

                        combinedParameter.Add(valueTag, GetCombinedVector(parameterLabels, noMetadataValueArray, null));
                    }
                }
                else
                {
                    combinedParameter.Add(valueTag, noMetadataValue);
                }
                // A generated name equal to a metadata name already in combined makes Add throw.
                var combinedKeyName = $"value-{noMetadataValueName}";
                combined.Add(combinedKeyName, combinedParameter);
            }
        }

        /// <summary>
        /// Example: length 3 with prefix "row-" gives ["row-0","row-1","row-2"]; length 0 gives an
        /// empty array.
        /// </summary>
        private static object[] CreateLabelArray(int length, string prefix = "")
        {
            var array = new object[length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = $"{prefix}{i}";
            }
            return array;
        }
    }
}
