/*
 * Wraps one variable definition and a shared value storage collection, and holds no element values
 * itself: every element is kept in storage as a nullable primitive double addressed by definition
 * and index array. Setters that take converted, enum or text input turn it into the primitive form
 * through the definition's converter before storing. Getters read the primitive value and convert
 * it back. Index arrays are checked against the dimensions before element access, and list methods
 * work on the last dimension with an optional leading row index. The class also renders values as
 * XML or JSON, copies or merges them into other variables when the storage fingerprints match, and
 * compares variables by definition id and stored values.
 */
using Syrora.MpHal.MetaxRuntimeModel.Converter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Json;
using static System.Math;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// The debugger shows the path followed by the enriched JSON form with braces and quotes
    /// stripped.
    /// </summary>
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + ",nq}")]
    internal class Variable : IInternalVariable, IVariable, IEquatable<IVariable>, IEquatable<IInternalVariable>
    {
        /// <summary>
        /// Property names for the value forms in enriched JSON output; of these, only the primitive
        /// name is written directly by this class, for an unset scalar.
        /// </summary>
        internal const string JsonPrimValuePropertyName = "PrimVal";
        internal const string JsonConvValuePropertyName = "ConvVal";
        internal const string JsonEnumValuePropertyName = "EnumVal";
        internal const string JsonQueryableValuePropertyName = "Val";

        /// <summary>
        /// Shared value store for many variables; every read and write goes through it, keyed by
        /// this definition or its Id.
        /// </summary>
        private readonly IVariableValueStorageCollection storageCollection;
        /// <summary>
        /// Supplies path, dimensions, total count and converter; all shape checks read from it.
        /// </summary>
        private readonly IVariableDefinition definition;

        private string DebuggerDisplay
        {
            get
            {
                using MemoryStream memoryStream = new();

                using Utf8JsonWriter writer = new(memoryStream);
                using StreamReader reader = new(memoryStream);
                // ToJson writes a named property, so it must sit inside an object. For example, an
                // unset scalar gives {"Name":{"PrimVal":null}}, which is shown as
                // Name:PrimVal:null.
                writer.WriteStartObject();
                ToJson(ExportValueFormat.Enriched, writer);
                writer.WriteEndObject();
                writer.Flush();
                // Rewinds the shared stream so the reader starts at the first byte the writer
                // flushed.
                memoryStream.Position = 0;

                return $"Path: {Path}, ({reader.ReadToEnd().Replace("{", "").Replace("\"", "").Replace("}", "").Trim()})";
            }
        }

        /// <summary>
        /// The converter can be null; the converted and enum getters then fall back to the raw
        /// primitive value.
        /// </summary>
        private VariableConverter Converter => this.definition.Converter;

        internal Variable(IVariableDefinition variableDefinition, IVariableValueStorageCollection storageCollection)
        {
            this.definition = variableDefinition;
            this.storageCollection = storageCollection;
        }

        /// <summary>
        /// Explicit members expose the definition and storage so other internal variables can
        /// compare Ids and fingerprints in Equals, CopyTo and MergeTo.
        /// </summary>
        IVariableDefinition IInternalVariable.Definition => this.definition;
        IVariableValueStorageCollection IInternalVariable.StorageCollection => this.storageCollection;
        public string Path => definition.Path;
        public string Kind => definition.Kind;
        public VariableTypes VariableTypes => this.definition.VariableType;
        public int[] Dimensions => this.definition.Dimensions;
        public ContentType Content => this.definition.Content;
        public MemoryTypes MemoryTypes => this.definition.MemoryTypes;
        /// <summary>
        /// Total element count over all dimensions, e.g. 12 for dimensions [3,4]; Clear() uses it
        /// as the flat index bound.
        /// </summary>
        public int Count => this.definition.TotalCount;
        public int Address => this.definition.Address;

        public bool HasValue()
        {
            // Checks only the first element: all-zero indexes, or an empty array for a scalar.
            var indexes = Enumerable.Repeat(0, this.Dimensions.Length).ToArray();
            return HasValue(indexes);
        }

        /// <summary>
        /// Answers with the storage lookup's result alone, after the index check, without looking
        /// at the returned nullable.
        /// </summary>
        public bool HasValue(params int[] indexes)
        {
            CheckDimensions(indexes);
            return this.storageCollection.TryGetStorageValue(this.definition, out var _, indexes);
        }

        public bool HasAllValues()
        {
            // False when storage holds no array for this definition; otherwise true only if every
            // element is set, so an empty array counts as true.
            return this.storageCollection.TryGetStorageValues(this.definition, out var variables)
                   && variables.All(x => x.HasValue);
        }

        public bool HasAnyValue()
        {
            return this.storageCollection.TryGetStorageValues(this.definition, out var variables)
                   && variables.Any(x => x.HasValue);
        }

        public void Clear()
        {
            // Removes by flat index 0 to Count-1 through the definition Id, so no index array is
            // built or checked.
            for (var index = 0; index < Count; index++)
            {
                this.storageCollection.RemoveAtIndex(this.definition.Id, index);
            }
        }

        public void Clear(params int[] indexes)
        {
            // Clears a single element after the same index check the setters use.
            this.CheckDimensions(indexes.ToArray());
            this.storageCollection.Remove(this.definition, indexes);
        }

        public void SetPrimValue(double value, params int[] indexes)
        {
            // Range checking is on by default; only the three-argument overload can skip it.
            this.SetPrimValue(value, true, indexes);
        }

        public void SetPrimValue(double value, bool checkRange, params int[] indexes)
        {
            try
            {
                // Index check, then optional range check, then store, so an invalid call stores
                // nothing.
                this.CheckDimensions(indexes);
                if (checkRange)
                {
                    this.Converter.CheckPrimValueValid(value, () => Path);
                }

                SetChildVariableStorage(value, indexes);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Tags both index and range errors with the variable path; the bare throw keeps
                // the original stack trace.
                ex.Data.Add("Path", this.definition.Path);
                throw;
            }
        }

        /// <summary>
        /// Writes one row of Dimensions.Last() values. For dimensions [3,4] and indexes [2], it
        /// sets (2,0) to (2,3) from values[0..3]. A shorter array throws part way through, leaving
        /// the earlier elements already written, and extra entries are ignored.
        /// </summary>
        public void SetPrimList(double[] values, params int[] indexes)
        {
            CheckListDimensions(indexes);
            var indexOfDim = this.Dimensions.Last();
            var indexOfDim0 = indexes.FirstOrDefault();
            for (var idx = 0; idx < indexOfDim; idx++)
            {
                // With no row index FirstOrDefault gives 0, so a 2-D variable writes row 0.
                SetPrimValue(values[idx], GetAdjustedIndexes(indexOfDim0, idx));
            }
        }

        public void SetPrimTable(double[,] values)
        {
            // The loop bounds come from the array, not the dimensions: a smaller table leaves the
            // other elements untouched, and a larger one fails in the per-element index check.
            SetPrimValues(values, 0, new int[values.Rank]);
        }

        public double ToPrimValue(params int[] indexes)
        {
            // Fails both when storage has no entry and when the entry is null.
            if (!TryGetChildVariableStorage(out var storageValue, indexes) || !storageValue.HasValue)
            {
                throw new InvalidOperationException("Value has not been initialized. Path: " + definition.Path + "at index" + indexes);
            }

            return storageValue.Value;
        }

        public double[] ToPrimList(params int[] indexes)
        {
            CheckListDimensions(indexes);

            // Needs every element of the whole variable set, not only the requested row.
            if (!this.HasAllValues())
            {
                throw new InvalidOperationException("Variable does not have all values");
            }

            var lengthOfDim = this.Dimensions.Last();
            var indexOfDim0 = indexes.FirstOrDefault();

            double[] list = new double[lengthOfDim];

            for (var idx = 0; idx < lengthOfDim; idx++)
            {
                if (!this.storageCollection.TryGetStorageValue(this.definition, out var p, GetAdjustedIndexes(indexOfDim0, idx)))
                {
                    throw new InvalidOperationException("Variable has no values");
                }

                // HasAllValues already passed, so the default of 0 applies only if storage changes
                // between the two checks.
                list[idx] = p.GetValueOrDefault();
            }

            return list;
        }

        public double[,] ToPrimTable()
        {
            // The value check runs before the shape check, so a wrongly shaped variable with unset
            // values reports the missing values.
            if (!this.HasAllValues())
            {
                throw new InvalidOperationException("Variable does not have all values");
            }

            if (this.Dimensions.Length != 2)
            {
                throw new InvalidOperationException("Variable dimensions does not support a table.");
            }

            double[,] table = new double[this.Dimensions[0], this.Dimensions[1]];

            // Recursion fills the table with the index vector it shares between calls.
            GetPrimValues(table, 0, new int[table.Rank]);

            return table;
        }

        public void SetConvValue(double value, params int[] indexes)
        {
            this.CheckDimensions(indexes);
            var convValue = value;
            if (this.Converter != null)
            {
                // A null converter stores the input unchanged; otherwise it goes from converted to
                // primitive form before storing.
                convValue = this.Converter.ConvToPrim(convValue, () => Path);
            }

            SetChildVariableStorage(convValue, indexes);
        }

        public void SetConvList(double[] values, params int[] indexes)
        {
            // Same row addressing as SetPrimList, with each value passed through SetConvValue.
            CheckListDimensions(indexes);
            var indexOfDim = this.Dimensions.Last();
            var indexOfDim0 = indexes.FirstOrDefault();

            for (var idx = 0; idx < indexOfDim; idx++)
            {
                SetConvValue(values[idx], GetAdjustedIndexes(indexOfDim0, idx));
            }
        }

        public void SetConvTable(double[,] values)
        {
            // Unlike SetPrimTable, this requires the table shape to equal the dimensions exactly
            // before it writes anything.
            if (Dimensions.Length != 2)
            {
                throw new InvalidOperationException("Variable dimensions does not support a table.");
            }

            var expectedRowLength = Dimensions[0];
            var expectedColumnLength = Dimensions[1];

            if (values.GetLength(0) != expectedRowLength)
            {
                throw new ArgumentException("Dimensions does not match. Expected row length is :" + expectedRowLength, nameof(values));
            }

            if (values.GetLength(1) != expectedColumnLength)
            {
                throw new ArgumentException("Dimensions does not match. Expected column length is :" + expectedColumnLength, nameof(values));
            }

            for (var row = 0; row < expectedRowLength; row++)
            {
                for (var column = 0; column < expectedColumnLength; column++)
                {
                    this.SetConvValue(values[row, column], row, column);
                }
            }
        }

        public double ToConvValue()
        {
            // Reads the first element, or the only element of a scalar.
            var indexes = Enumerable.Repeat(0, Dimensions.Length).ToArray();
            return this.ToConvValue(indexes);
        }

        public double ToConvValue(params int[] indexes)
        {
            CheckDimensions(indexes);

            // Throws when unset, before the converter is called.
            var primValue = ToPrimValue(indexes);
            if (this.Converter != null)
            {
                primValue = this.Converter.PrimToConv(primValue, () => Path);
            }

            return primValue;
        }

        public double[] ToConvList(params int[] indexes)
        {
            CheckListDimensions(indexes);
            // Inherits the whole-variable HasAllValues requirement from ToPrimList.
            var primList = ToPrimList(indexes);
            var convList = new double[primList.Length];

            for (var idx = 0; idx < primList.Length; idx++)
            {
                convList[idx] = this.Converter != null ? this.Converter.PrimToConv(primList[idx], () => Path) : primList[idx];
            }

            return convList;
        }

        public double[,] ToConvTable()
        {
            if (Dimensions.Length != 2)
            {
                throw new InvalidOperationException("Variable dimensions does not support a table.");
            }

            var expectedRowLength = Dimensions[0];
            var expectedColumnLength = Dimensions[1];

            var convTable = new double[expectedRowLength, expectedColumnLength];

            for (var row = 0; row < expectedRowLength; row++)
            {
                for (var column = 0; column < expectedColumnLength; column++)
                {
                    // Reads element by element, so it throws at the first unset element rather
                    // than checking everything first.
                    convTable[row, column] = this.ToConvValue(row, column);
                }
            }

            return convTable;
        }

        public void SetEnumValue(string value, params int[] indexes)
        {
            this.CheckDimensions(indexes);
            // Maps the enum text to its primitive code through the converter before storing.
            var primValue = this.Converter.EnumToPrim(value, () => Path);
            this.SetChildVariableStorage(primValue, indexes);
        }

        public void SetEnumList(string[] values, params int[] indexes)
        {
            // Same row addressing as SetPrimList, with each value passed through SetEnumValue.
            CheckListDimensions(indexes);
            var indexOfDim = this.Dimensions.Last();
            var indexOfDim0 = indexes.FirstOrDefault();

            for (var idx = 0; idx < indexOfDim; idx++)
            {
                SetEnumValue(values[idx], GetAdjustedIndexes(indexOfDim0, idx));
            }
        }

        public void SetEnumTable(string[,] values)
        {
            // Requires the table shape to equal the dimensions exactly before any value is
            // written.
            if (Dimensions.Length != 2)
            {
                throw new InvalidOperationException("Variable dimensions does not support a table.");
            }

            var expectedRowLength = Dimensions[0];
            var expectedColumnLength = Dimensions[1];

            if (values.GetLength(0) != expectedRowLength)
            {
                throw new ArgumentException("Dimensions does not match. Expected row length is :" + expectedRowLength, nameof(values));
            }

            if (values.GetLength(1) != expectedColumnLength)
            {
                throw new ArgumentException("Dimensions does not match. Expected column length is :" + expectedColumnLength, nameof(values));
            }

            for (var row = 0; row < expectedRowLength; row++)
            {
                for (var column = 0; column < expectedColumnLength; column++)
                {
                    this.SetEnumValue(values[row, column], row, column);
                }
            }
        }

        public string ToEnumValue(params int[] indexes)
        {
            this.CheckDimensions(indexes);

            if (this.Converter == null)
            {
                // Without a converter, the primitive value is returned as invariant text, e.g. 3
                // gives "3" and 2.5 gives "2.5".
                return ToPrimValue(indexes).ToString(CultureInfo.InvariantCulture);
            }

            return this.Converter.PrimToEnum(ToPrimValue(indexes));
        }

        public string[] ToEnumList(params int[] indexes)
        {
            CheckListDimensions(indexes);

            double[] primList = ToPrimList(indexes);
            string[] enumList = new string[primList.Length];

            for (int i = 0; i < primList.Length; i++)
            {
                // Same fallback as ToEnumValue, applied to each element of the row.
                enumList[i] = this.Converter != null ? this.Converter.PrimToEnum(primList[i]) : primList[i].ToString(CultureInfo.InvariantCulture);
            }

            return enumList;
        }

        public string[,] ToEnumTable()
        {
            if (Dimensions.Length != 2)
            {
                throw new InvalidOperationException("Variable dimensions does not support a table.");
            }

            int rows = Dimensions[0];
            int columns = Dimensions[1];
            string[,] enumTable = new string[rows, columns];

            for (var row = 0; row < rows; row++)
            {
                for (var column = 0; column < columns; column++)
                {
                    // Each cell goes through ToEnumValue, so the first unset cell throws.
                    enumTable[row, column] = this.ToEnumValue(row, column);
                }
            }

            return enumTable;
        }

        public void SetTextValue(string value)
        {
            ArgumentNullException.ThrowIfNull(value);

            // Text is allowed for the "string" kind or for a one-dimensional "primitive".
            if (!this.Kind.Equals("string")
                && (!this.Kind.Equals("primitive") || this.definition.Dimensions.Length != 1))
            {
                throw new InvalidOperationException("Variable does not support strings");
            }

            // Stores one UTF-8 byte per element, e.g. "Hi" becomes 72, 105.
            var valueBytes = Encoding.UTF8.GetBytes(value);
            double[] valueArr = valueBytes.Select(Convert.ToDouble).ToArray();

            // The limit counts bytes, not characters: a character outside ASCII takes two or more
            // elements.
            if (valueArr.Length > this.definition.TotalCount)
            {
                throw new InvalidOperationException("Text value exceeds the allocated space");
            }

            // Unused elements stay 0. For "Hi" with TotalCount 4 it stores [72,105,0,0], and
            // ToTextValue stops at the first 0.
            double[] paddedValues = new double[this.definition.TotalCount];
            for (var i = 0; i < valueArr.Length; i++)
            {
                paddedValues[i] = valueArr[i];
            }

            // No indexes are passed, so a one-dimensional variable is written in full.
            SetPrimList(paddedValues);
        }

        public string ToTextValue()
        {
            if (!this.Kind.Equals("string")
                && (!this.Kind.Equals("primitive") || this.definition.Dimensions.Length != 1))
            {
                throw new InvalidOperationException("Variable does not support strings");
            }

            if (!this.storageCollection.TryGetStorageValues(this.definition, out var valueArr))
            {
                throw new InvalidOperationException("Variable has not been set");
            }

            // Every element, including the padding, must be set before text can be read.
            if (valueArr.Any(v => !v.HasValue))
            {
                throw new InvalidOperationException("Variable has not been set");
            }

            // Stops at the first zero element, so text containing a NUL character comes back cut
            // short.
            var strBytes = valueArr.TakeWhile(v => v != 0d).Select(v => Convert.ToByte(v!.Value)).ToArray();

            return Encoding.UTF8.GetString(strBytes, 0, strBytes.Length);
        }

        public XElement ToXml(string linkPrefix = "#subsystem.", ExportValueFormat valueFormat = ExportValueFormat.Simple)
        {
            // The link attribute is the prefix joined to the path.
            XElement variableElem = new("variable", new XAttribute("link", linkPrefix + this.Path));
            StringBuilder valueStringBuilder = new();
            string attributeName = "primValue";

            if (this.definition.Dimensions.Length != 0)
            {
                // Arrays are written as nested bracket lists in the primValue attribute, with no
                // enum lookup.
                valueStringBuilder.Append(GetStorageValues(0, new int[Dimensions.Length], new StringBuilder()));
            }
            else
            {
                // For a scalar, CheckDimensions accepts the (0,0) indexes because the first index
                // is 0 and there are no dimensions.
                if (this.TryGetChildVariableStorage(out var result,0,0)
                    && result.HasValue)
                {
                    string enumstring = null;
                    if (valueFormat == ExportValueFormat.Enriched)
                    {
                        // In Enriched format an enum name is used when the converter has one for
                        // this value; otherwise, or in Simple format, the formatted number is
                        // used.
                        enumstring = Converter?.TryPrimToEnum(result.Value);
                        if (enumstring != null)
                        {
                            valueStringBuilder.Append(this.ToEnumValue());
                            attributeName = "enumValue";
                        }
                    }

                    if (enumstring == null)
                    {
                        valueStringBuilder.Append(Variable.DoubleToFormattedString(result.Value));
                        attributeName = "primValue";
                    }
                }
            }

            // An unset scalar still gets a primValue attribute, with an empty string.
            variableElem.Add(new XAttribute(attributeName, valueStringBuilder.ToString()));

            return variableElem;
        }

        /// <summary>
        /// The writer must be positioned inside an object, since every branch writes a named
        /// property.
        /// </summary>
        public void ToJson(ExportValueFormat valueFormat, Utf8JsonWriter writer)
        {
            var options = new JsonSerializerOptions();
            if (this.definition.Dimensions.Length == 0)
            {
                // A scalar is looked up with an empty index array.
                this.storageCollection.TryGetStorageValue(this.definition, out var value, Array.Empty<int>());
                options.Converters.Add(new VariableScalarConverter(valueFormat, Converter, definition.Name));

                if (value.HasValue)
                {
                    JsonSerializer.Serialize(writer, value, options);
                }
                else if (valueFormat == ExportValueFormat.Simple)
                {
                    // Simple format writes an unset scalar as "Name": null; Enriched writes it as
                    // "Name": {"PrimVal": null}.
                    writer.WriteNull(this.definition.Name);
                }
                else
                {
                    writer.WriteStartObject(this.definition.Name);
                    writer.WriteNull(JsonPrimValuePropertyName);
                    writer.WriteEndObject();
                }
            }
            else
            {
                // Builds nested lists of nullable values, with one list level per dimension.
                this.TryGetStorageValues(0, out var valueArray, new int[this.Dimensions.Length]);

                // Only one to three dimensions are handled; for any other count nothing is
                // written.
                switch (this.Dimensions.Length)
                {
                    case 1:
                        var scalarList = ConvertDataStructure<List<double?>>(valueArray);
                        options.Converters.Add(new VariableListConverter(valueFormat, Converter, definition.Name));
                        JsonSerializer.Serialize(writer, scalarList, options);
                        break;

                    case 2:
                        var tableList = ConvertDataStructure<List<List<double?>>>(valueArray);
                        options.Converters.Add(new VariableTableConverter(valueFormat, Converter, definition.Name));
                        JsonSerializer.Serialize(writer, tableList, options);
                        break;

                    case 3:
                        var matrixList = ConvertDataStructure<List<List<List<double?>>>>(valueArray);
                        options.Converters.Add(new VariableMatrixConverter(valueFormat, Converter, definition.Name));
                        JsonSerializer.Serialize(writer, matrixList, options);
                        break;
                }
            }
        }

        internal void CopyTo(Variable destination)
        {
            // Copies the whole storage array at once; if the source has none, the destination is
            // left as it was.
            if (this.storageCollection.TryGetStorageValues(this.definition, out var values))
            {
                destination.storageCollection.SetStorageValues(destination.definition, values, destination.definition.Dimensions);
            }
        }

        public void CopyTo(IVariable destination)
        {
            // Only variables whose storage reports the same fingerprint can exchange values.
            if (destination is IInternalVariable iv
                && this.storageCollection.Fingerprint != iv.StorageCollection.Fingerprint)
            {
                throw new InvalidOperationException("Variables are not compatible, fingerprints from the loaded memory maps does not match. Cannot CopyTo.");
            }

            if (destination is Variable variable)
            {
                CopyTo(variable);
            }
            else if (this.storageCollection.TryGetStorageValues(this.definition, out var values))
            {
                // For other IVariable types, values go element by element through the public
                // setters using flat and multi-dimensional indexes.
                var indexes = IndexesCalculator.GetIndexes(0, new int[this.Dimensions.Length], this.Dimensions);
                foreach (var index in indexes)
                {
                    var val = values[index.FlattenIndex];
                    if (val.HasValue)
                    {
                        destination.SetPrimValue(val.Value, index.Index);
                    }
                    else
                    {
                        // Unset source elements are cleared so the destination mirrors the source.
                        destination.Clear(index.Index);
                    }
                }
            }
        }

        internal void MergeTo(Variable destination)
        {
            if (!this.storageCollection.TryGetStorageValues(this.definition, out var values))
            {
                return;
            }

            // If the destination has nothing stored, the source array is copied whole.
            if (!destination.storageCollection.TryGetStorageValues(this.definition, out var destValues))
            {
                destination.storageCollection.SetStorageValues(destination.definition, values, destination.definition.Dimensions);
                return;
            }

            // Source values win where set, e.g. source [1,null,3] over destination [7,8,9] gives
            // [1,8,3]; Zip stops at the shorter array.
            var newValues = values.Zip(destValues, (d, d1) => d ?? d1).ToArray();

            destination.storageCollection.SetStorageValues(destination.definition, newValues, destination.definition.Dimensions);
        }

        /// <summary>
        /// Unlike CopyTo, unset source elements leave the destination element untouched.
        /// </summary>
        public void MergeTo(IVariable destination)
        {
            if (destination is IInternalVariable iv
                && this.storageCollection.Fingerprint != iv.StorageCollection.Fingerprint)
            {
                throw new InvalidOperationException("Variables are not compatible, fingerprints from the loaded memory maps does not match. Cannot MergeTo.");
            }

            if (destination is Variable variable)
            {
                MergeTo(variable);
            }
            else if (this.storageCollection.TryGetStorageValues(this.definition, out var values))
            {
                var indexes = IndexesCalculator.GetIndexes(0, new int[this.Dimensions.Length], this.Dimensions);
                foreach (var index in indexes)
                {
                    var val = values[index.FlattenIndex];
                    if (val.HasValue)
                    {
                        destination.SetPrimValue(val.Value, index.Index);
                    }
                }
            }
        }

        private int[] GetAdjustedIndexes(params int[] indexes)
        {
            // Keeps the last Dimensions.Length entries: (row, idx) gives [idx] for 1-D and [row,
            // idx] for 2-D.
            return indexes.Skip(indexes.Length - this.Dimensions.Length).ToArray();
        }

        private void SetPrimValues(double[,] values, int rank, int[] indexes)
        {
            for (var i = 0; i < values.GetLength(rank); i++)
            {
                // The shared index vector is filled one rank per recursion level before the
                // element is written at the last rank.
                indexes[rank] = i;

                if (rank + 1 < values.Rank)
                {
                    this.SetPrimValues(values, rank + 1, indexes);
                }
                else
                {
                    this.SetPrimValue((double)values.GetValue(indexes), indexes);
                }
            }
        }

        /// <summary>
        /// Unset elements are skipped, so they remain 0 in the output table.
        /// </summary>
        private void GetPrimValues(double[,] values, int rank, int[] indexes)
        {
            for (var i = 0; i < values.GetLength(rank); i++)
            {
                indexes[rank] = i;

                if (rank + 1 < values.Rank)
                {
                    this.GetPrimValues(values, rank + 1, indexes);
                }
                else
                {
                    this.TryGetChildVariableStorage(out var value, indexes);

                    if (value.HasValue)
                    {
                        values.SetValue(value.Value, indexes);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the indexes, then reports the storage lookup result along with the nullable
        /// value.
        /// </summary>
        private bool TryGetChildVariableStorage(out double? value, params int[] indexes)
        {
            CheckDimensions(indexes);
            return this.storageCollection.TryGetStorageValue(this.definition, out value, indexes);
        }

        private void SetChildVariableStorage(double? value, params int[] indexes)
        {
            // Passes the dimensions along with the indexes so the storage can place the element.
            this.storageCollection.SetStorageValue(this.definition, value, this.definition.Dimensions, indexes);
        }

        private void CheckDimensions(params int[] indexes)
        {
            // A null index array passes without checks.
            if (indexes == null)
            {
                return;
            }

            // A scalar accepts a leading 0, which lets callers use (0) or (0,0) for its only
            // element.
            if (indexes.Length != 0 && indexes[0] == 0 && this.Dimensions.Length == 0)
            {
                return;
            }

            if (indexes.Length != this.Dimensions.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(indexes), "Indexes must be specified for all dimensions");
            }

            // Only the upper bound is compared, e.g. index 3 on a dimension of length 3 throws.
            if (this.Dimensions.Where((t, i) => indexes[i] > t - 1).Any())
            {
                throw new ArgumentOutOfRangeException(nameof(indexes), "Indexes does not fit within dimensions");
            }
        }

        private void CheckListDimensions(IReadOnlyCollection<int> indexes)
        {
            // Lists need one or two dimensions, and at most one index, which is the row of a 2-D
            // variable; a 1-D variable takes none.
            if (this.Dimensions.Length is 0 or > 2)
            {
                throw new InvalidOperationException("Getting a list is not supported for " + this.Dimensions.Length + " number of dimensions");
            }

            if (indexes.Count > 1)
            {
                throw new InvalidOperationException("Getting a list is not supported for " + indexes.Count + " number of indexes");
            }

            if (indexes.Count > this.Dimensions.Length - 1)
            {
                throw new InvalidOperationException("Getting a list is not supported for " + indexes.Count + " number of indexes and " +
                                                    this.Dimensions.Length + " number of dimensions");
            }
        }

        /// <summary>
        /// Renders values as nested brackets, e.g. dimensions [2,3] give [[a,b,c],[d,e,f]], and an
        /// unset element leaves an empty slot such as [1.0,,3.0]. Only the outermost call's return
        /// value is used.
        /// </summary>
        private string GetStorageValues(int currentDimension, int[] indexVector, StringBuilder builder)
        {
            builder.Append('[');
            currentDimension++;
            var currentDimensionIndex = currentDimension - 1;
            var dimensionLength = this.Dimensions[currentDimensionIndex];

            for (var i = 0; i < dimensionLength; i++)
            {
                if (currentDimension < this.Dimensions.Length)
                {
                    indexVector[currentDimensionIndex] = i;
                    this.GetStorageValues(currentDimension, indexVector, builder);

                    if (i < dimensionLength - 1)
                    {
                        builder.Append(',');
                    }
                }

                if (currentDimension == this.Dimensions.Length)
                {
                    indexVector[currentDimensionIndex] = i;
                    if (this.storageCollection.TryGetStorageValue(this.definition, out var val, indexVector) && val.HasValue)
                    {
                        builder.Append(DoubleToFormattedString(val.Value));
                    }

                    if (i < dimensionLength - 1)
                    {
                        builder.Append(',');
                    }
                }
            }

            builder.Append(']');
            return builder.ToString();
        }

        /// <summary>
        /// Builds a List&lt;object&gt; tree with one level per dimension. Each leaf is the lookup's
        /// out value, added whatever the lookup returns.
        /// </summary>
        private bool TryGetStorageValues(int currentDimensionIndex, out List<object> storageValues, int[] indexVector)
        {
            var dimLength = this.Dimensions[currentDimensionIndex];
            var maxDimIndex = this.Dimensions.Length - 1;

            storageValues = new();

            for (var i = 0; i < dimLength; i++)
            {
                indexVector[currentDimensionIndex] = i;
                if (currentDimensionIndex < maxDimIndex)
                {
                    if (!this.TryGetStorageValues(currentDimensionIndex + 1, out var list, indexVector))
                    {
                        return false;
                    }

                    storageValues.Add(list);
                }
                else
                {
                    this.storageCollection.TryGetStorageValue(this.definition, out var val, indexVector);
                    storageValues.Add(val);
                }
            }

            return true;
        }

        /// <summary>
        /// Turns the untyped nested lists into typed nested lists of double?, supporting up to
        /// three levels; a list found where a leaf is expected throws NotSupportedException.
        /// </summary>
        private T ConvertDataStructure<T>(IList data) where T : IList, new()
        {
            var nestedEntries = new T();

            foreach (var item in data)
            {
                if (item is IList collectionItem)
                {
                    if (typeof(T) == typeof(List<List<List<double?>>>))
                    {
                        nestedEntries.Add(ConvertDataStructure<List<List<double?>>>(collectionItem));
                    }
                    else if (typeof(T) == typeof(List<List<double?>>))
                    {
                        nestedEntries.Add(ConvertDataStructure<List<double?>>(collectionItem));
                    }
                    else
                    {
                        throw new NotSupportedException($"Method called with type: {typeof(T)}.");
                    }
                }
                else
                {
                    nestedEntries.Add((double?)item);
                }
            }

            return nestedEntries;
        }
        /// <summary>
        /// Zero gives "0.0". Whole numbers in [0.001, 1e7) use F1, e.g. 5 gives "5.0". Other values
        /// in that range use round-trip G17, e.g. 2.5 gives "2.5". Values outside it use E15, e.g.
        /// 0.0005 gives "5.000000000000000E-004". The sign is prefixed afterwards, so -0.0 prints
        /// as "0.0".
        /// </summary>
        private static string DoubleToFormattedString(double prim)
        {
            string sign = null;

            if (prim < 0)
            {
                sign = "-";
            }

            var absPrim = Abs(prim);

            if (absPrim >= 0 &&
                absPrim < double.Epsilon)
            {
                return AppendIfNotNull("0.0");

            }
            else if (absPrim >= 0.001 &&
                     absPrim < 10000000)
            {
                // Comparing the fraction with double.Epsilon only passes an exact whole number.
                return AppendIfNotNull(Math.Abs(absPrim % 1) < (double.Epsilon) ? absPrim.ToString("F1", CultureInfo.InvariantCulture) : absPrim.ToString("G17", CultureInfo.InvariantCulture));
            }
            else if (absPrim < 0.001 ||
                     absPrim >= 10000000)
            {
                return AppendIfNotNull(absPrim.ToString("E15", CultureInfo.InvariantCulture));
            }

            // Reached only when every comparison fails, which happens for NaN.
            throw new InvalidOperationException("Incorrect value");

            string AppendIfNotNull(string value) => sign + value;
        }

        public bool Equals(IVariable other)
        {
            // Hash codes are definition Ids, so different definitions or a null argument end the
            // comparison at once.
            if (GetHashCode() != other?.GetHashCode())
            {
                return false;
            }

            // Internal variables are compared by stored arrays, including unset elements.
            if (other is IInternalVariable iv)
            {
                return this.Equals(iv);
            }

            if (this.Path != other?.Path)
            {
                return false;
            }

            var thisHasValue = this.HasValue();
            // Only the first element is checked here; if either side lacks it, the two are equal
            // only when both lack it.
            var otherHasValue = other?.HasValue() == true;

            if (!thisHasValue || !otherHasValue)
            {
                return thisHasValue == otherHasValue;
            }

            // Needs every value set on both sides, because the list and table getters throw
            // otherwise.
            var values = GetPrimValues(this);
            var otherValues = GetPrimValues(other);

            return values.SelectMany(ja => ja).SequenceEqual(otherValues.SelectMany(ja => ja));
        }

        public bool Equals(IInternalVariable other)
        {
            if (this.definition.Id != other?.Definition.Id)
            {
                return false;
            }

            // Compares the raw nullable arrays, so unset positions must match as well.
            var thisHasValue = this.storageCollection.TryGetStorageValues(this.definition.Id, out var thisValues);
            var otherHasValue = other.StorageCollection.TryGetStorageValues(other.Definition.Id, out var otherValues);

            if (!thisHasValue || !otherHasValue)
            {
                return thisHasValue == otherHasValue;
            }

            var equals = thisValues.SequenceEqual(otherValues);
            return equals;
        }

        public override bool Equals(object obj)
        {
            if (obj is IInternalVariable iv)
            {
                return this.Equals(iv);
            }

            if (obj is IVariable v)
            {
                return this.Equals(v);
            }

            return false;
        }

        /// <summary>
        /// The definition Id serves as the hash, in line with Equals, which requires equal Ids.
        /// </summary>
        public override int GetHashCode()
        {
            return this.definition.Id;
        }

        public override string ToString()
        {
            return "path: " + Path;
        }

        /// <summary>
        /// Flattens a scalar, list or table into jagged rows so the values can be compared in
        /// sequence.
        /// </summary>
        private static IEnumerable<double[]> GetPrimValues(IVariable variable)
        {
            switch (variable.Dimensions.Length)
            {
                case 0:
                    {
                        var prim = variable.ToPrimValue();
                        return new double[][]
                        {
                            new[]
                            {
                                prim
                            }
                        };
                    }
                case 1:
                    {
                        var primList = variable.ToPrimList();
                        return new double[][] { primList };
                    }
                case 2:
                    {
                        var array = variable.ToPrimTable();
                        var rows = array.GetLength(0);
                        var cols = array.GetLength(1);
                        double[][] jagged = new double[rows][];
                        // Rows are visited in reverse, but each is stored at its own index, so the
                        // row order of the result is unchanged.
                        for (int i = jagged.Length - 1; i >= 0; i--)
                        {
                            double[] l = new double[cols];
                            jagged[i] = l;
                            for (int j = 0; j < cols; j++)
                            {
                                l[j] = array[i, j];
                            }
                        }
                        return jagged;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(variable), "The Dimension rank is not recognized.");
            }
        }
    }
}
