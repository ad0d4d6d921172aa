using System;
using System.Globalization;

namespace Syrora.MpConfig.Core;

/// <summary>
/// A static class that converts a string to both 1D and 2D arrays.
/// </summary>
public static class Extractor
{
    /// <summary>
    /// Extracts a value and apply the provided conversion method.
    /// </summary>
    /// <typeparam name="T">The type which you expect the result to be</typeparam>
    /// <param name="value">The element that we want to convert to a type</param>
    /// <param name="converter">The conversion method</param>
    /// <returns>The converted value as T</returns>
    public static T Extract<T>(this string value, Func<string, IFormatProvider, T> converter)
    {
        // The invariant culture makes "1.5" parse the same way on every machine locale.
        return converter(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Transposes the matrix according to the 'rows' and 'columns'
    /// </summary>
    /// <typeparam name="T">The type of the matrix</typeparam>
    /// <param name="matrix">The matrix that is to be transposed</param>
    /// <param name="rows">The number of rows in the matrix</param>
    /// <param name="columns">The number of columns in the matrix</param>
    /// <returns>The transposed matrix</returns>
    public static T[][] Transpose<T>(this T[][] matrix, int rows, int columns)
    {
        // The result has rows arrays of columns values. The input needs at least columns rows of
        // at least rows values. Example: a 3x2 input with rows = 2 and columns = 3 gives a 2x3
        // result.
        var t = new T[rows][];
        for (var i = 0; i < rows; i++)
        {
            t[i] = new T[columns];
        }

        for (var i = 0; i < rows; i++)
        {
            for (var j = 0; j < columns; j++)
            {
                // Element [i][j] of the result comes from element [j][i] of the input.
                t[i][j] = matrix[j][i];
            }
        }

        return t;
    }

    /// <summary>
    /// Extracts a collection of matrices of complex values (pairs of doubles), each
    /// enclosed in '[' and ']'.
    /// </summary>
    public static double[][][] ExtractMatrixComplex(this string value, int rows, int columns)
    {
        // The result holds columns entries. Each entry is a rows x 2 matrix of (real, imaginary)
        // pairs, read one after another from the text.
        var columnIndex = 0;
        var res = new double[columns][][];
        var position = 0;
        var start = 0;
        var span = value.AsSpan();

        // This consumes only the outer '['. Each inner matrix then finds its own '[' from the
        // shared position.
        if (Analyzer.FindStart(span, ref position, ref start))
        {
            do
            {
                res[columnIndex++] = ExtractMatrix<double>(span, Convert.ToDouble, rows, 2, ref position, ref start);
            } while (columnIndex < columns);
        }
        else
        {
            throw new Exception("Expected string to start with '['");
        }

        return res;
    }

    /// <summary>
    /// Extracts a matrix which is defined by the '[['.
    /// </summary>
    /// <typeparam name="T">The type that the expected result is from the converter</typeparam>
    /// <param name="value">The string that we will find the expected result in</param>
    /// <param name="converter">The function that will convert the substring to a value of T</param>
    /// <param name="rows">The number of rows in the expected return value</param>
    /// <param name="columns">The number of columns in the expected return value</param>
    /// <returns>The converted matrix as a 2D array</returns>
    public static T[][] ExtractMatrix<T>(this string value, Func<string, IFormatProvider, T> converter, int rows, int columns)
    {
        var position = 0;
        var start = 0;
        // position and start are passed by reference so nested calls continue where the previous
        // vector ended.
        return ExtractMatrix(value.AsSpan(), converter, rows, columns, ref position, ref start);
    }

    private static T[][] ExtractMatrix<T>(
        ReadOnlySpan<char> span,
        Func<string, IFormatProvider, T> converter,
        int rows,
        int columns,
        ref int position,
        ref int start)
    {
        var rowIndex = 0;
        var res = new T[rows][];

        if (Analyzer.FindStart(span, ref position, ref start))
        {
            do
            {
                // Each row begins at the next '[' after the previous row's ']', so text between
                // rows is skipped.
                res[rowIndex++] = ExtractVector(span, converter, ref position, ref start, columns);
            } while (rowIndex < rows);
        }
        else
        {
            throw new Exception("Expected string to start with '['");
        }

        return res;
    }

    /// <summary>
    /// Extracts a vector which is defined by the '[' and ']'.
    /// </summary>
    /// <typeparam name="T">The type that the expected result is from the converter</typeparam>
    /// <param name="value">The string that we will find the expected result in</param>
    /// <param name="converter">The function that will convert the substring to a value of T</param>
    /// <param name="columns">The number of columns in the expected return value</param>
    /// <returns>The converted vector as a 1D array</returns>
    public static T[] ExtractVector<T>(this string value, Func<string, IFormatProvider, T> converter, int columns)
    {
        var position = 0;
        int start = 0;
        return ExtractVector(value.AsSpan(), converter, ref position, ref start, columns);
    }

    /// <summary>
    /// Exactly columns values are read. Example "[1,2]": after '[' start = 1, ',' found so the
    /// slice (1,1) is "1". Then ']' stops the scan, so the slice (3,1) is "2".
    /// </summary>
    private static T[] ExtractVector<T>(
        ReadOnlySpan<char> span,
        Func<string, IFormatProvider, T> converter,
        ref int position,
        ref int start,
        int columns)
    {
        var index = 0;
        var res = new T[columns];

        if (Analyzer.FindStart(span, ref position, ref start))
        {
            do
            {
                ReadOnlySpan<char> sub;
                if (Analyzer.FindSeparator(span, ref position, ref start, ','))
                {
                    // position already points past the comma, so subtracting 1 leaves the comma
                    // out of the value.
                    sub = span.Slice(start, position-1-start);
                }
                else
                {
                    // The scan stopped on ']' (or at the end of the text), so the slice runs up to
                    // it and the ']' is left out.
                    sub = span.Slice(start, position-start);
                }

                res[index++] = converter(sub.ToString(), CultureInfo.InvariantCulture);
            } while (index < columns);
        }
        else
        {
            throw new Exception("Expected string to start with '['");
        }

        return res;
    }

    private static class Analyzer
    {
        /// <summary>
        /// Finds the position that a String starts.
        /// </summary>
        /// <param name="characters">The charachters that we search through</param>
        /// <param name="position">Modifies the current index in 'characters'</param>
        /// <param name="start">The logical start of a string in the span</param>
        public static bool FindStart(ReadOnlySpan<char> characters, ref int position, ref int start)
        {
            // Everything before the next '[' is skipped. Returns false if no '[' remains.
            while (position < characters.Length)
            {
                if (characters[position] == '[')
                {
                    ++position;
                    ++start;
                    return true;
                }
                ++position;
            }
            return false;
        }

        /// <summary>
        /// Finds the separator for a string/vector.
        /// </summary>
        /// <param name="characters">The charachters that we search through</param>
        /// <param name="position">The logical end of the string in the span / next start index</param>
        /// <param name="separator">The character that we will search for</param>
        /// <param name="start">The logical start of a string in the span</param>
        public static bool FindSeparator(ReadOnlySpan<char> characters, ref int position, ref int start, char separator)
        {
            // The value starts where the previous scan left off. After ']' position stays on it,
            // and the next FindStart moves past it.
            start = position;

            while (position < characters.Length)
            {
                if (characters[position] == separator)
                {
                    ++position;
                    return true;
                }
                else if (characters[position] == ']')
                {
                    break;
                }
                ++position;
            }
            return false;
        }
    }
}
