/*
 * Element-wise arithmetic, rounding, formatting and reshaping helpers for double vectors, jagged
 * double matrices and general sequences. The vector overloads allocate a new array sized by the
 * first argument and fill it in one loop. The matrix overloads instead start from
 * CopyableExtensions.Copy of the left operand and write each result element into that copy through
 * the ForEach index callback. Vector and matrix DbRound defer to the scalar DbRound in
 * DoubleExtensions, and matrix ToString and DbRound build on their vector counterparts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
// using Galmeria.Phoenix.BusinessLogic.Core;
// using Galmeria.Phoenix.BusinessLogic.Artefacts;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Flattens a mix of single T values and T arrays into one array, keeping argument order:
        /// Combine&lt;double&gt;(1.0, new[] { 2.0, 3.0 }, 4.0) gives [1, 2, 3, 4]. Any other
        /// argument type stops the call with a PrescriptionException that names the value and its
        /// runtime type.
        /// </summary>
        public static T[] Combine<T>(params object[] inputValues)
        {
            var list = new List<T>();
            foreach (var inputValue in inputValues)
            {
                switch (inputValue)
                {
                    // The single-value case is tested before the array case, so when T is object
                    // an array argument matches here and is added as one element rather than
                    // flattened.
                    case T value:
                        list.Add(value);
                        break;
                    case T[] valueArray:
                        list.AddRange(valueArray);
                        break;
                    default:
                        throw new PrescriptionException($"{inputValue} ({inputValue.GetType().FullName}) not of type {typeof(T)}");
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Copies the trailing numberOfLastElements items in their original order: for source [a,
        /// b, c, d] and 2 it reads indexes 2 and 3 and returns [c, d]. A count of 0 gives an empty
        /// array, and a count larger than source.Length makes the first read index negative, which
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static TSource[] Last<TSource>(this TSource[] source, int numberOfLastElements)
        {
            var res = new TSource[numberOfLastElements];
            for (int i = 0; i < numberOfLastElements; i++)
            {
                res[i] = source[source.Length - numberOfLastElements + i];
            }
            return res;
        }

        /// <summary>
        /// The result length comes from the first vector only, so extra items in a longer vector2
        /// are ignored and a shorter vector2 throws IndexOutOfRangeException inside the loop. The
        /// two-vector Multiply follows the same rule, while the two-vector Subtract checks the
        /// lengths before it starts.
        /// </summary>
        public static double[] Add(this double[] vector, double[] vector2)
        {
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] + vector2[i];
            }

            return _Result;
        }

        public static double[] Add(this double[] vector, double constant)
        {
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] + constant;
            }
            return _Result;
        }

        public static double[][] Add(this double[][] a, double[][] b)
        {
            // The result starts as the copy of a, and each index pair supplied by ForEach is
            // overwritten with the sum, so the result's shape follows a and b must have an element
            // at every visited position.
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = a[x][y] + b[x][y];
            });
            return result;
        }

        public static double[] Subtract(this double[] vector, double[] vector2)
        {
            if (vector.Length != vector2.Length)
            {
                throw new ArgumentException("The given vector does not contain the same number of items.");
            }
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] - vector2[i];
            }

            return _Result;
        }

        public static double[] Subtract(this double[] vector, double constant)
        {
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] - constant;
            }
            return _Result;
        }

        public static double[][] Subtract(this double[][] a, double[][] b)
        {
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = a[x][y] - b[x][y];
            });
            return result;
        }

        /// <summary>
        /// Subtracts the same row vector from every row, pairing b by column index: a = [[5, 6],
        /// [7, 8]] and b = [1, 2] give [[4, 4], [6, 6]].
        /// </summary>
        public static double[][] Subtract(this double[][] a, double[] b)
        {
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = a[x][y] - b[y];
            });
            return result;
        }

        public static double[] Multiply(this double[] vector, double[] vector2)
        {
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] * vector2[i];
            }

            return _Result;
        }

        public static double[] Multiply(this double[] vector, double constant)
        {
            var _Length = 0;
            double[] _Result;
            _Length = vector.Length;
            _Result = new double[_Length];

            for (int i = 0; i < _Length; i++)
            {
                _Result[i] = vector[i] * constant;
            }
            return _Result;
        }

        public static double[][] Multiply(this double[][] a, double constant)
        {
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = a[x][y] * constant;
            });
            return result;
        }

        /// <summary>
        /// Applies the scalar DbRound to each element of a copy. That method rounds to 10 decimals,
        /// shifts by 1000, rounds away from zero and shifts back, so -2.5 becomes 997.5, then 998,
        /// then -2, whereas Math.Round(-2.5, MidpointRounding.AwayFromZero) gives -3.
        /// </summary>
        public static double[] DbRound(this double[] vector)
        {
            var result = vector.Copy();
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].DbRound();
            }
            return result;
        }

        /// <summary>
        /// Formats each element with the fixed-point specifier and invariant culture and joins the
        /// results with single spaces, so [1.234, 5] with 1 decimal gives "1.2 5.0".
        /// </summary>
        public static string ToString(this double[] vector, int numberOfDecimals)
        {
            return string.Join(" ", vector.Select(d => d.ToString($"F{numberOfDecimals}", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Lazily yields start * 2^(octaveStep * i) for i = 0, 1, 2, ... while the value stays at
        /// or below end, so start 250, end 8000 and step 1 give 250, 500, 1000, 2000, 4000 and
        /// 8000. A start above end yields nothing, and the sequence only ends once the values grow
        /// past end, which needs a positive start and a positive octaveStep.
        /// </summary>
        public static IEnumerable<double> LogSpaceByOctaveStep(double start, double end, double octaveStep)
        {
            int i = 0;
            double value;
            while ((value = start * Math.Pow(2, octaveStep * i)) <= end)
            {
                yield return value;
                i++;
            }
        }

        /// <summary>
        /// Passes the element already in the copy of a as the first operand and b's element at the
        /// same row and column as the second. For example, (p, q) =&gt; Math.Max(p, q) gives the
        /// element-wise maximum.
        /// </summary>
        public static double[][] ApplyOperation(this double[][] a, double[][] b, Func<double, double, double> operation)
        {
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = operation(result[x][y], b[x][y]);
            });
            return result;
        }

        public static double[][] ApplyOperation(this double[][] a, Func<double, double> operation)
        {
            var result = CopyableExtensions.Copy(a);
            result.ForEach((x, y) =>
            {
                result[x][y] = operation(result[x][y]);
            });
            return result;
        }

        /// <summary>
        /// Rounds each element to an integer with the given midpoint rule. The default AwayFromZero
        /// turns 2.5 into 3 and -2.5 into -3, while ToEven would give 2 and -2.
        /// </summary>
        public static double[][] Round(this double[][] matrix, MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
        {
            var res = matrix.Copy();
            res.ForEach((i, j) =>
            {
                res[i][j] = Math.Round(res[i][j], midpointRounding);
            });
            return res;
        }

        public static double[][] DbRound(this double[][] matrix)
        {
            return matrix.ToSelectArray(vector => vector.DbRound());
        }

        /// <summary>
        /// The leading newline makes the matrix start on its own line when the text is appended
        /// after other text. Each row is then formatted by the vector ToString and placed on a
        /// separate line.
        /// </summary>
        public static string ToString(this double[][] matrix, int numberOfDecimals)
        {
            var sb = new StringBuilder();
            sb.Append(Environment.NewLine);
            sb.Append(string.Join(Environment.NewLine, matrix.Select(row => row.ToString(numberOfDecimals)).ToArray()));
            return sb.ToString();
        }

        /// <summary>
        /// Resamples every row from sourceFrequencies onto destinationFrequencies through
        /// Spectrum.ToFrequencies. The output keeps the input's row count.
        /// </summary>
        public static double[][] InterpolateMap(this double[][] matrix, double[] sourceFrequencies, double[] destinationFrequencies)
        {
            var result = new double[matrix.GetLength(0)][];
            var sourceSpectrum = new Spectrum{ Frequencies = sourceFrequencies };
            for (int i = 0; i < matrix.Length; i++)
            {
                // A single Spectrum instance is reused for all rows: only Values changes per row,
                // and Frequencies stays sourceFrequencies throughout.
                sourceSpectrum.Values = matrix[i];
                result[i] = sourceSpectrum.ToFrequencies(destinationFrequencies).Values;
            }

            return result;
        }

        /// <summary>
        /// Always returns exactly count items, and any positions left over when fewer items remain
        /// after startIndex keep default(TSource). For example, a five-item source with startIndex
        /// 3 and count 4 gives the items at indexes 3 and 4 followed by two defaults.
        /// </summary>
        public static TSource[] TakeFrom<TSource>(this IEnumerable<TSource> source, int startIndex, int count)
        {
            var chosenItems = new TSource[count];
            var i = 0;
            foreach (var chosenItem in source.Skip(startIndex).Take(count))
            {
                chosenItems[i++] = chosenItem;
            }

            return chosenItems;
        }

        /// <summary>
        /// Sizes the result with Count() and then enumerates the source a second time, so the
        /// source must yield the same items on both passes. The index starts at -1 and is
        /// incremented before use, so the first element is passed index 0.
        /// </summary>
        public static TResult[] ToSelectArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector)
        {
            var theCount = source.Count();
            var results = new TResult[theCount];
            var index = -1;
            foreach (var element in source)
            {
                index++;
                results[index] = selector(element, index);
            }
            return results;
        }
        
        public static TResult[] ToSelectArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            var theCount = source.Count();
            var results = new TResult[theCount];
            var index = -1;
            foreach (var element in source)
            {
                index++;
                results[index] = selector(element);
            }
            return results;
        }

        /// <summary>
        /// Searches a range of elements in the array for an element that matches
        /// the conditions defined by the specified predicate, and returns the zero-based index of the first occurrence
        /// within the range of elements in the array
        /// that extends from the specified index through the last element. Returns -1 if no element is found.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the array</typeparam>
        /// <param name="source">The input collection.</param>
        /// <param name="startIndex">The index to start searching from, where 0 is the first element in the input.</param>
        /// <param name="match">The delegate that defines the conditions of the element to search for.</param>
        /// <returns>A value that is the zero-based index of the first occurrence of matching item in the input collection.
        /// Returns -1 if the matching item is not found.</returns>
        public static int FindIndex<T>(this IEnumerable<T> source, int startIndex, Predicate<T> match)
            where T : struct
        {
            // An array input is used as it is, and any other sequence is materialised once so that
            // the loop can work by position.
            var array = source as T[] ?? source.ToArray();
            // A startIndex at or past the end skips the search and falls through to -1, so an
            // empty source returns -1 for any non-negative start.
            if (startIndex < array.Length)
            {
                for (var i = startIndex; i < array.Length; i++)
                {
                    if (match(array.ElementAt(i)))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Searches an entire input collection for an element that matches
        /// the conditions defined by the specified predicate, and returns the zero-based index of the first occurrence
        /// within the entire input collection. Returns -1 if no element is found.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the array</typeparam>
        /// <param name="source">The input collection.</param>
        /// <param name="match">The delegate that defines the conditions of the element to search for.</param>
        /// <returns>A value that is the zero-based index of the first occurrence of matching item in the input collection.
        /// Returns -1 if the matching item is not found.</returns>
        public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> match)
            where T : struct
        {
            return source.FindIndex(0, match);
        }

        /// <summary>
        /// Returns an array that pairs items by position up to the shorter sequence, so inputs of 3
        /// and 5 items give 3 results. Both sequences are counted before they are walked, which
        /// means each one is enumerated twice.
        /// </summary>
        public static TResult[] Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
        {
            var numElements = Math.Min(first.Count(), second.Count());
            var res = new TResult[numElements];
            using (var firstIterator = first.GetEnumerator())
            using (var secondIterator = second.GetEnumerator())
            {
                var numWritten = 0;
                // The && short-circuits, so once the first sequence ends the second iterator is
                // not advanced again.
                while (firstIterator.MoveNext() && secondIterator.MoveNext())
                {
                    res[numWritten++] = resultSelector(firstIterator.Current, secondIterator.Current);
                }
            }

            return res;
        }
    }
}
