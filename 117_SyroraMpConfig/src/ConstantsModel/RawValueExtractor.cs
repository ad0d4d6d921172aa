/*
 * Turns the text content of a value XML element into a typed value, chosen by a type name string.
 * Scalars go straight to Extractor.Extract with a Convert function. Vectors and matrices first
 * read their Cols (and Rows) attributes, then hand the text and those counts to Extractor. Matrix
 * results for the string, int, double and spectrum kinds are transposed after parsing, and complex
 * kinds are parsed as doubles and paired into Complex values. A missing size attribute raises
 * NullReferenceException with a message, and a non-integer size fails in int.Parse.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.ConstantsModel;

internal static class RawValueExtractor
{
    /// <summary>
    /// T must match the kind the type name yields, because each result is boxed and then cast: for
    /// example ExtractRawValue&lt;int&gt; with "Double" throws InvalidCastException when the boxed
    /// double is unboxed to int. An unrecognised type name throws InvalidOperationException.
    /// </summary>
    internal static T ExtractRawValue<T>(XElement valueElement, string typeName)
    {
        // VectorComplex hands the Cols count and a fixed 2 to ExtractMatrix without transposing,
        // and each inner array of the result supplies data[0] as the real part and data[1] as the
        // imaginary part.
        return typeName switch
        {
            "String" => (T)(object)Extractor.Extract(valueElement.Value, Convert.ToString),
            "Int" => (T)(object)Extractor.Extract(valueElement.Value, Convert.ToInt32),
            "Double" => (T)(object)Extractor.Extract(valueElement.Value, Convert.ToDouble),
            "Complex" => Extractor.ExtractVector(valueElement.Value, Convert.ToDouble, 2) is var complex
                ? (T)(object)new Complex(complex[0], complex[1])
                : default!,
            "VectorString" => (T)(object)CreateVectorElement(valueElement, Convert.ToString,
                Extractor.ExtractVector),
            "VectorInt" => (T)(object)CreateVectorElement(valueElement, Convert.ToInt32, Extractor.ExtractVector),
            "VectorDouble" => (T)(object)CreateVectorElement(valueElement, Convert.ToDouble, Extractor.ExtractVector),
            "MatrixString" => (T)(object)CreateMatrixElement(valueElement, Convert.ToString, true,
                ExtractMatrix),
            "MatrixInt" => (T)(object)CreateMatrixElement(valueElement, Convert.ToInt32, true, ExtractMatrix),
            "MatrixDouble" or "Spectrum" => (T)(object)CreateMatrixElement(valueElement, Convert.ToDouble, true,
                ExtractMatrix),
            "VectorComplex" => (T)(object)CreateMatrixVectorElement(valueElement, Convert.ToDouble,
                (s, func, rows) => ExtractMatrix(s, func, 2, rows, false))
                .Select(data => new Complex(data[0], data[1]))
                .ToArray(),
            "MatrixComplex" => (T)(object)ExtractMatrixComplex(valueElement)
                .Select(row =>
                    row.Select(x =>
                        new Complex(x[0], x[1])).ToArray())
                .ToArray(),
            _ => throw new InvalidOperationException($"Unknown type name: {typeName}")
        };
    }
    
    /// <summary>
    /// Vector size comes from the element's own Cols attribute, or failing that from the Cols of
    /// the first Value under the first ValueGroup under ValueGroups.
    /// </summary>
    private static T[] CreateVectorElement<T>(XElement valueElement, Func<string?, IFormatProvider?, T?> converter, Func<string, Func<string?, IFormatProvider?, T?>, int, T[]> extractor)
    {
        XAttribute? colsAttribute = valueElement.Attribute("Cols") ??
                                    valueElement.Element("ValueGroups")!.Element("ValueGroup")!.Element("Value")!
                                        .Attribute("Cols");
        
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute Cols.");
        }
        
        // Cols is the element count handed to the extractor, so Cols="3" passes 3; a non-numeric
        // value throws FormatException from int.Parse.
        int numberOfColumns = int.Parse(colsAttribute.Value);
        
        return extractor(valueElement.Value, converter, numberOfColumns);
    }
    
    /// <summary>
    /// Used only by VectorComplex: only the element's own Cols attribute is read, with no fallback
    /// to child elements, and its value is forwarded as the extractor's count argument.
    /// </summary>
    private static T[][] CreateMatrixVectorElement<T>(XElement valueElement, Func<string?, IFormatProvider?, T?> converter, Func<string, Func<string?, IFormatProvider?, T?>, int, T[][]> extractor)
    {
        XAttribute? colsAttribute = valueElement.Attribute("Cols");
        
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute Cols.");
        }
        
        int numberOfRows = int.Parse(colsAttribute.Value);
        
        return extractor(valueElement.Value, converter, numberOfRows);
    }
    
    /// <summary>
    /// Both Rows and Cols must be present before either is parsed. The transpose flag is forwarded
    /// unchanged to the delegate, which in every call in this class is ExtractMatrix.
    /// </summary>
    private static T[][] CreateMatrixElement<T>(XElement valueElement, Func<string?, IFormatProvider?, T?> converter,
        bool transpose, Func<string, Func<string?, IFormatProvider?, T?>, int, int, bool, T[][]> serializedValue)
    {
        XAttribute? rows = valueElement.Attribute("Rows");
        if (rows == null)
        {
            throw new NullReferenceException("Expected attribute rows.");
        }

        XAttribute? cols = valueElement.Attribute("Cols");
        if (cols == null)
        {
            throw new NullReferenceException("Expected attribute cols.");
        }

        int numberOfRows = int.Parse(rows.Value);
        int numberOfColumns = int.Parse(cols.Value);

        return serializedValue(valueElement.Value, converter, numberOfRows, numberOfColumns, transpose);
    }
    
    /// <summary>
    /// Parses into a jagged array through Extractor.ExtractMatrix, passing columns before rows,
    /// then transposes with the same counts only when asked.
    /// </summary>
    private static T[][] ExtractMatrix<T>(string value, Func<string?, IFormatProvider?, T?> converter,
        int rows, int columns, bool transpose)
    {
        T[][] matrix = Extractor.ExtractMatrix(value, converter, columns, rows);

        return transpose ? Extractor.Transpose(matrix, rows, columns) : matrix;
    }
    
    /// <summary>
    /// Complex matrices are parsed straight to doubles by Extractor.ExtractMatrixComplex, each cell
    /// being an inner array whose first two items the caller turns into real and imaginary parts;
    /// the result is always transposed.
    /// </summary>
    private static double[][][] ExtractMatrixComplex(XElement valueElement)
    {
        XAttribute? rows = valueElement.Attribute("Rows");
        if (rows == null)
        {
            throw new NullReferenceException("Expected attribute rows.");
        }

        XAttribute? cols = valueElement.Attribute("Cols");
        if (cols == null)
        {
            throw new NullReferenceException("Expected attribute cols.");
        }

        int numberOfRows = int.Parse(rows.Value);
        int numberOfColumns = int.Parse(cols.Value);

        double[][][] values = Extractor.ExtractMatrixComplex(valueElement.Value, numberOfRows, numberOfColumns);
        
        return Extractor.Transpose(values, numberOfRows, numberOfColumns);
    }
}
