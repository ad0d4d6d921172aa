/*
 * Turns the plain-text content of an XML value element into a typed value, choosing the parse path
 * by the type-name string. Scalars are parsed directly. Vectors take their length from a Cols
 * attribute. Matrices need both Rows and Cols and are transposed after parsing. Complex values are
 * read as pairs of doubles and rebuilt as Complex. Each result is cast through object to T, so the
 * caller's T must match the type produced for that name.
 */
using System.Xml.Linq;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.ConstantsModel;

internal static class RawValueExtractor
{
    /// <summary>
    /// T must be exactly the produced type, such as int[] for "VectorInt" or double[][] for
    /// "MatrixDouble", or the cast throws InvalidCastException. An unknown name throws
    /// InvalidOperationException.
    /// </summary>
    internal static T ExtractRawValue<T>(XElement valueElement, string typeName)
    {
        
        T rawWrappedValue;
        switch (typeName)
        {
            case "String":
                rawWrappedValue = (T)(object)valueElement.Value.Extract<string>(Convert.ToString);
                break;
            case "Int":
                rawWrappedValue = (T)(object)valueElement.Value.Extract<int>(Convert.ToInt32);
                break;
            case "Double":
                rawWrappedValue = (T)(object)valueElement.Value.Extract<double>(Convert.ToDouble);
                break;
            case "Complex":
                // The fixed count of 2 asks for exactly two doubles, the real part and then the
                // imaginary part.
                var doubleArry = valueElement.Value.ExtractVector<double>(Convert.ToDouble, 2);
                rawWrappedValue = (T)(object)new System.Numerics.Complex(doubleArry[0], doubleArry[1]);
                break;
            case "VectorString":
                rawWrappedValue = (T)(object)CreateVectorElement<string>(valueElement, Convert.ToString, Extractor.ExtractVector<string>);
                break;
            case "VectorInt":
                rawWrappedValue = (T)(object)CreateVectorElement<int>(valueElement, Convert.ToInt32, Extractor.ExtractVector<int>);
                break;
            case "VectorDouble":
                rawWrappedValue = (T)(object)CreateVectorElement<double>(valueElement, Convert.ToDouble, Extractor.ExtractVector<double>);
                break;
            case "MatrixString":
                rawWrappedValue = (T)(object)CreateMatrixElement<string>(valueElement, Convert.ToString, true, ExtractMatrix<string>);
                break;
            case "MatrixInt":
                rawWrappedValue = (T)(object)CreateMatrixElement<int>(valueElement, Convert.ToInt32, true, ExtractMatrix<int>);
                break;
            case "MatrixDouble":
            // Spectrum shares the double matrix path, so it yields double[][] just like
            // MatrixDouble.
            case "Spectrum":
                rawWrappedValue = (T)(object)CreateMatrixElement<double>(valueElement, Convert.ToDouble, true, ExtractMatrix<double>);
                break;
            case "VectorComplex":
                // The Cols value reaches ExtractMatrix together with a fixed 2 and no transpose.
                // The first two entries of each inner array become one Complex, giving a
                // Complex[].
                rawWrappedValue = (T)(object)CreateMatrixVectorElement<double>(valueElement, Convert.ToDouble, 
                        (s, func, rows) => ExtractMatrix(s, func, 2, rows, false))
                    .Select(data => new System.Numerics.Complex(data[0], data[1]))
                    .ToArray();
                break;
            case "MatrixComplex":
                // ExtractMatrixComplex yields rows of double pairs, and each pair becomes one
                // Complex, giving Complex[][].
                rawWrappedValue = (T)(object)ExtractMatrixComplex(valueElement)
                    .Select
                    (
                        row => row.Select(x => new System.Numerics.Complex(x[0], x[1])).ToArray()
                    ).ToArray();
                break;
            default:
                throw new InvalidOperationException($"Unknown type name: {typeName}");
        }

        return rawWrappedValue;
    }

    /// <summary>
    /// Cols is read from the element itself first, and otherwise from the first
    /// ValueGroups/ValueGroup/Value descendant. If Cols is found in neither place, the result is a
    /// NullReferenceException.
    /// </summary>
    private static T[] CreateVectorElement<T>(XElement valueElement, Func<string, IFormatProvider, T> converter,
        Func<string, Func<string, IFormatProvider, T>, int, T[]> extractor)
    {
        var colsAttribute = valueElement.Attribute("Cols") ??
                            valueElement.Element("ValueGroups").Element("ValueGroup").Element("Value").Attribute("Cols");
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute Cols.");
        }

        // int.Parse throws FormatException if Cols is not an integer.
        var cols = int.Parse(colsAttribute.Value);
        var wrappedSerializedValue = extractor(valueElement.Value, converter, cols);
        return wrappedSerializedValue;
    }

    /// <summary>
    /// Unlike the vector path, only the element's own Cols attribute is read here, with no fallback
    /// to child elements.
    /// </summary>
    private static T[][] CreateMatrixVectorElement<T>(XElement valueElement, Func<string, IFormatProvider, T> converter,
        Func<string, Func<string, IFormatProvider, T>, int, T[][]> extractor)
    {
        var colsAttribute = valueElement.Attribute("Cols");
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute Cols.");
        }

        var cols = int.Parse(colsAttribute.Value);
        
        var wrappedSerializedValue = extractor(valueElement.Value, converter, cols);
        return wrappedSerializedValue;
    }

    /// <summary>
    /// Both Rows and Cols are required. The transpose flag is passed straight to the extractor, and
    /// every call site in this class passes true.
    /// </summary>
    private static T[][] CreateMatrixElement<T>(XElement valueElement, Func<string, IFormatProvider, T> converter, 
        bool transpose, Func<string, Func<string, IFormatProvider, T>, int, int, bool, T[][]> serializedValue)
    {
        var rowsAttribute = valueElement.Attribute("Rows");
        if (rowsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute rows.");
        }

        var colsAttribute = valueElement.Attribute("Cols");
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute cols.");
        }

        var rows = int.Parse(rowsAttribute.Value);
        var cols = int.Parse(colsAttribute.Value);
        
        var wrappedSerializedValue = serializedValue(valueElement.Value, converter, rows, cols, transpose);
        return wrappedSerializedValue;
    }

    private static T[][] ExtractMatrix<T>(string value, Func<string, IFormatProvider, T> converter, int rows, int columns, bool transpose)
    {
        // The Core extension receives columns before rows, which is the reverse of this method's
        // parameter order.
        var matrix = value.ExtractMatrix(converter, columns, rows);

        if (!transpose)
        {
            return matrix;
        }
        
        // Transpose is given the same rows and columns as the extraction.
        return matrix.Transpose(rows, columns);
    }

    /// <summary>
    /// Shape handling matches CreateMatrixElement: Rows and Cols are required and parsed, then the
    /// Core complex extraction is transposed with the same dimensions.
    /// </summary>
    private static double[][][] ExtractMatrixComplex(XElement valueElement)
    {
        var rowsAttribute = valueElement.Attribute("Rows");
        if (rowsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute rows.");
        }

        var colsAttribute = valueElement.Attribute("Cols");
        if (colsAttribute == null)
        {
            throw new NullReferenceException("Expected attribute cols.");
        }

        var rows = int.Parse(rowsAttribute.Value);
        var cols = int.Parse(colsAttribute.Value);

        return valueElement.Value.ExtractMatrixComplex(rows, cols).Transpose(rows, cols);
    }
}
