namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Xml.Linq;
    using System.Text.Json;

    /// <summary>
    /// Base of variable interface. Provides value access by value type and variable type (access by list and access by table indices).
    /// </summary>
    public interface IVariable : IEquatable<IVariable>
    {
        /// <summary>
        /// Gets the variable definition path.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the definition category of the variable.
        /// </summary>
        string Kind { get; }

        /// <summary>
        /// Gets the variable types of the variable like bit, scalar, vector, matrix.
        /// </summary>
        VariableTypes VariableTypes { get; }

        /// <summary>
        /// Gets the Dimensions of the variable. Denotes element count in first, second and third dimension.
        /// </summary>
        int[] Dimensions { get; }

        /// <summary>
        /// Gets the content type (buildtime or runtime) of the variable.
        /// </summary>
        ContentType Content { get; }

        /// <summary>
        /// Gets the memory types of the variable.
        /// </summary>
        MemoryTypes MemoryTypes { get; }

        /// <summary>
        /// Gets the element count of the variable.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets a value indicating whether one or more elements have values.
        /// </summary>
        /// <returns><c>True</c> value if one or more elements have values, <c>False</c> if not.</returns>
        bool HasValue();

        /// <summary>
        /// Gets a value indicating whether element(s) have values. Either whether
        /// all elements of the variable, or the element denoted by the index array.
        /// </summary>
        /// <param name="indexes">Indexes of the element the call is relevant for. (Optional)</param>
        /// <returns><c>True</c> value if all elements of the variable have values (if no indexes are specified).
        /// <c>True</c> value if the element denoted by the index array has a value.
        /// <c>False</c> if no elements have values (if no indexes are specified), <c>False</c> if specified element has no value.</returns>
        bool HasValue(params int[] indexes);

        /// <summary>
        /// Gets a value indicating whether all elements have values.
        /// </summary>
        /// <returns><c>True</c> value if all elements have values, <c>False</c> if not.</returns>
        bool HasAllValues();

        /// <summary>
        /// Gets a value indicating whether any elements have values.
        /// </summary>
        /// <returns><c>True</c> value if any elements have values, <c>False</c> if not.</returns>
        bool HasAnyValue();

        /// <summary>
        /// Clears the value of all elements of the variable irrespective of the table or list indices passed.
        /// </summary>
        void Clear();

        /// <summary>
        /// Clears the value of the variable denoted by the indices. Clears all values of a table or list if no indices are specified.
        /// </summary>
        /// <param name="indexes">Indices of the table or list elements which values should be cleared. (Optional)</param>
        void Clear(params int[] indexes);

        /// <summary>
        /// Sets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="value">The value to set as primitive value.</param>
        /// <param name="indexes">The indices of the table or list elements. (Optional)</param>
        void SetPrimValue(double value, params int[] indexes);

        /// <summary>
        /// Sets the values of a list denoted by the index from an array.
        /// </summary>
        /// <param name="values">The list of values to set.</param>
        /// <param name="indexes">The index of the list elements which values should be set. (Optional)</param>
        void SetPrimList(double[] values, params int[] indexes);

        /// <summary>
        /// Sets the values of the variable if it is a table from a two-dimensional array.
        /// </summary>
        /// <param name="values">The table of values to set.</param>
        void SetPrimTable(double[,] values);

        /// <summary>
        /// Gets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="indexes">Indices of the table or list elements which value should be returned. (Optional)</param>
        /// <returns>The value of the variable denoted by the indices.</returns>
        double ToPrimValue(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable denoted by the indices if it is a list.
        /// </summary>
        /// <param name="indexes">Indices of the list elements whose values should be returned.</param>
        /// <returns>The list of variable value. <c>Null</c> if value was not set.</returns>
        double[] ToPrimList(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable if it is a table.
        /// </summary>
        /// <returns>The table of values of the variable. <c>Null</c> if values were not set.</returns>
        double[,] ToPrimTable();

        /// <summary>
        /// Sets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="value">The value to set as converted value.</param>
        /// <param name="indexes">The indices of the table or list elements. (Optional)</param>
        void SetConvValue(double value, params int[] indexes);

        /// <summary>
        /// Sets the values of a list denoted by the index from an array.
        /// </summary>
        /// <param name="values">The list of values to set.</param>
        /// <param name="indexes">The index of the list elements which values should be set. (Optional)</param>
        void SetConvList(double[] values, params int[] indexes);

        /// <summary>
        /// Sets the values of the variable if it is a table from a two-dimensional array.
        /// </summary>
        /// <param name="values">The table of values to set.</param>
        void SetConvTable(double[,] values);

        /// <summary>
        /// Gets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="indexes">Indices of the table or list elements which value should be returned. (Optional)</param>
        /// <returns>The value of the variable denoted by the indices.</returns>
        double ToConvValue(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable denoted by the indices if it is a list.
        /// </summary>
        /// <param name="indexes">Indices of the list elements whose values should be returned.</param>
        /// <returns>The list of variable value. <c>Null</c> if value was not set.</returns>
        double[] ToConvList(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable if it is a table.
        /// </summary>
        /// <returns>The table of values of the variable. <c>Null</c> if values were not set.</returns>
        double[,] ToConvTable();

        /// <summary>
        /// Sets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="value">The value to set as enumeration value.</param>
        /// <param name="indexes">The indices of the table or list elements. (Optional)</param>
        void SetEnumValue(string value, params int[] indexes);

        /// <summary>
        /// Sets the values of a list denoted by the index from an array.
        /// </summary>
        /// <param name="values">The list of values to set.</param>
        /// <param name="indexes">The index of the list elements which values should be set. (Optional)</param>
        void SetEnumList(string[] values, params int[] indexes);

        /// <summary>
        /// Sets the values of the variable if it is a table from a two-dimensional array.
        /// </summary>
        /// <param name="values">The table of values to set.</param>
        void SetEnumTable(string[,] values);

        /// <summary>
        /// Gets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="indexes">Indices of the table or list elements which value should be returned. (Optional)</param>
        /// <returns>The value of the variable denoted by the indices.</returns>
        string ToEnumValue(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable denoted by the indices if it is a list.
        /// </summary>
        /// <param name="indexes">Indices of the list elements whose values should be returned.</param>
        /// <returns>The list of variable value. <c>Null</c> if value was not set.</returns>
        string[] ToEnumList(params int[] indexes);

        /// <summary>
        /// Gets the value of the variable if it is a table.
        /// </summary>
        /// <returns>The table of values of the variable. <c>Null</c> if values were not set.</returns>
        string[,] ToEnumTable();

        /// <summary>
        /// Sets the value of the variable that is of type text.
        /// </summary>
        /// <param name="value">The value to set as text.</param>
        void SetTextValue(string value);

        /// <summary>
        /// Gets the value of the variable if it is of type text.
        /// </summary>
        /// <returns>The value of the variable denoted by the indices.</returns>
        string ToTextValue();

        /// <summary>
        /// Copies the value (ram or settings) from this variable to the one specified.
        /// </summary>
        /// <param name="destination">The destination variable.</param>
        void CopyTo(IVariable destination);

        /// <summary>
        /// Copies the value (ram or settings) of this variable to the one specified, by considering the initialization flag.
        /// </summary>
        /// <param name="destination">The destination variable.</param>
        void MergeTo(IVariable destination);

        /// <summary>
        /// Exports the variable and its current value to an xml structure.
        /// </summary>
        /// <param name="linkPrefix">Use of the specified prefix for the generation of xpath links to the variable's definition (if any)</param>
        /// <param name="valueFormat">Specifies how to represent values of numeric and enumeration variables within the xml structure.</param>
        /// <returns>The generated xml structure.</returns>
        XElement ToXml(string linkPrefix = "#subsystem.", ExportValueFormat valueFormat = ExportValueFormat.Simple);


        /// <summary>
        /// Exports the variable and its current value and add them to provided JSON writer.
        /// </summary>
        /// <param name="writer">Instance of Utf8JsonWriter used to append json object to</param>
        /// <param name="valueFormat">Specifies how to represent values of numeric and enumeration variables within the json structure.</param>
        void ToJson(ExportValueFormat valueFormat, Utf8JsonWriter writer);
    }
}
