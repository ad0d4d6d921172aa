/*
 * Turns the nested counter dictionaries into jagged or flat arrays, laid out by a
 * DataLoggingMatrix or DataLoggingVector spec type. Element-wise subtraction works on int and
 * ulong vectors and matrices, so two sets of counters can be compared. Small numeric helpers cover
 * zero tests, percentages and division. Other helpers pick the current and cumulative session
 * entries from a counter set, XML-serialize objects with one serializer cached per runtime type,
 * and sum values as ulong.
 */
#nullable enable
#pragma warning disable SA1600
#pragma warning disable SA1402
#pragma warning disable SA1649
#pragma warning disable WOR200

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public static class DataLoggingExtensions
    {
        /// <summary>
        /// Walks every cell of the spec and reads srcMatrix[IdX][IdY] into retVal[IndexX][IndexY].
        /// For LevelSnrIds, the item ("level-medium", 1, "snr-high", 2) fills retVal[1][2]. A
        /// missing key or an inner value that is not a Dictionary&lt;string, object&gt; throws.
        /// </summary>
        public static T[][] ToMatrix<T, TSpec>(this Dictionary<string, object> srcMatrix) where T : IConvertible
            where TSpec : DataLoggingMatrix, new()
        {
            // The spec is built through its parameterless constructor, so each subclass fixes its
            // own axes.
            var matrix = new TSpec();
            var retVal = new T[matrix.CountX][];
            for (var i = 0; i < retVal.Length; i++)
            {
                retVal[i] = new T[matrix.CountY];
            }

            foreach (DataLoggingMatrixItem matrixId in matrix)
            {
                var dataLoggingCounters = (Dictionary<string, object>)srcMatrix[matrixId.IdX];
                // Convert.ChangeType coerces the stored value, such as a boxed long, to T.
                retVal[matrixId.IndexX][matrixId.IndexY] = (T)Convert.ChangeType(dataLoggingCounters[matrixId.IdY], typeof(T));
            }

            return retVal;
        }

        public static T[] ToVector<T, TSpec>(this Dictionary<string, object> srcVector) where T : IConvertible
            where TSpec : DataLoggingVector, new()
        {
            var matrix = new TSpec();
            // The result length is the entry count of the source dictionary, not the size of the
            // spec.
            var retVal = new T[srcVector.Count()];
            foreach (DataLoggingVectorItem matrixId in matrix)
            {
                object dataLoggingCounters;
                // Ids missing from the source are skipped, so their slots keep default(T).
                if (srcVector.TryGetValue(matrixId.IdX, out dataLoggingCounters))
                {
                    retVal[matrixId.IndexX] = (T)Convert.ChangeType(dataLoggingCounters, typeof(T));
                }
            }

            return retVal;
        }

        /// <summary>
        /// With allowNegativeResult false, a difference below zero becomes 0: {3,7} minus {5,2}
        /// gives {0,5}.
        /// </summary>
        private static int[] Subtract(this int[] a, int[] b, bool allowNegativeResult = true)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException("Subtract: arrays must be of same length");
            }

            if (allowNegativeResult)
            {
                return a.Zip(b, (valueA, valueB) => valueA - valueB).ToArray();
            }

            return a.Zip(b, (valueA, valueB) => valueA > valueB ? valueA - valueB : 0).ToArray();
        }

        /// <summary>
        /// Each row is checked on its own, so jagged matrices are accepted as long as the shapes of
        /// a and b match row by row.
        /// </summary>
        private static int[][] Subtract(this int[][] a, int[][] b, bool allowNegativeResult = true)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException("Subtract: arrays must be of same length");
            }

            var ret = new int[a.Length][];
            for (var i = 0; i < a.Length; i++)
            {
                if (a[i].Length != b[i].Length)
                {
                    throw new ArgumentException("Subtract: arrays must be of same length");
                }

                ret[i] = new int[a[i].Length];
                for (var ii = 0; ii < a[i].Length; ii++)
                {
                    var sub = a[i][ii] - b[i][ii];
                    if (allowNegativeResult)
                    {
                        ret[i][ii] = sub;
                    }
                    else
                    {
                        ret[i][ii] = sub < 0 ? 0 : sub;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Always clamps at 0, because unsigned subtraction of a larger value would wrap to a huge
        /// number: 3 minus 5 gives 0.
        /// </summary>
        private static ulong[] Subtract(this ulong[] a, ulong[] b)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException("Subtract: arrays must be of same length");
            }

            return a.Zip(b, (valueA, valueB) => valueA > valueB ? valueA - valueB : 0).ToArray();
        }

        private static ulong[][] Subtract(this ulong[][] a, ulong[][] b)
        {
            if (a.Length != b.Length)
            {
                throw new ArgumentException("Subtract: arrays must be of same length");
            }

            var ret = new ulong[a.Length][];
            for (var i = 0; i < a.Length; i++)
            {
                if (a[i].Length != b[i].Length)
                {
                    throw new ArgumentException("Subtract: arrays must be of same length");
                }

                ret[i] = new ulong[a[i].Length];
                for (var ii = 0; ii < a[i].Length; ii++)
                {
                    var valueA = a[i][ii];
                    var valueB = b[i][ii];
                    ret[i][ii] = valueA > valueB ? valueA - valueB : 0;
                }
            }

            return ret;
        }

        /// <summary>
        /// Dispatches on the runtime type of a and b. Both must be the same one of the four array
        /// kinds, or ArgumentException is thrown. allowNegativeResult has no effect on ulong
        /// arrays, which are always clamped. The cast through object is needed because T is not
        /// known to be an array type at compile time.
        /// </summary>
        public static T Subtract<T>(this T a, T b, bool allowNegativeResult = true)
        {
            switch (a)
            {
                case int[] aVector when b is int[] bVector:
                    return (T)(object)Subtract(aVector, bVector, allowNegativeResult);
                case int[][] aMatrix when b is int[][] bMatrix:
                    return (T)(object)Subtract(aMatrix, bMatrix, allowNegativeResult);
                case ulong[] aVector when b is ulong[] bVector:
                    return (T)(object)Subtract(aVector, bVector);
                case ulong[][] aMatrix when b is ulong[][] bMatrix:
                    return (T)(object)Subtract(aMatrix, bMatrix);
                default:
                    throw new ArgumentException("Must be int[], int[][], ulong[] or ulong[][]", nameof(a));
            }
        }

        /// <summary>
        /// Compares against 0.0 with a DoubleComparer built with the given precision, which
        /// defaults to 6.
        /// </summary>
        public static bool IsZero(this double value, int precision = 6) => new DoubleComparer(precision).Equals(0.0, value);

        /// <summary>
        /// Scales by 100 and rounds: 0.5 gives 50, and 0.1234 gives 12.34.
        /// </summary>
        public static double ToPercent(this double fraction, int roundToDigits = 2) => Math.Round(fraction * 100, roundToDigits);

        /// <summary>
        /// Returns null instead of dividing when IsZero treats the denominator as zero at its
        /// default precision.
        /// </summary>
        public static double? SafeDiv(double numerator, double denominator)
        {
            if (IsZero(denominator))
            {
                return null;
            }
            return numerator / denominator;
        }

        /// <summary>
        /// Current sessions come from the single entry whose sampling_type is 2. Cumulative
        /// sessions come from the single entry whose sampling_type is 0 and whose sessions_from_now
        /// is 0. Single throws if there are none or several matches. The as cast yields null when
        /// counter_info is not an IDictionary&lt;string, object&gt;.
        /// </summary>
        public static (IDictionary<string, object> CurrentSessions, IDictionary<string, object> CumulativeSessions)
            GetDataLoggingSessions(this IDictionary<string, object>[] loggingCounters)
        {
            var currentSessions = loggingCounters
                                  .Where(dataLoggingCounter => Convert.ToInt32(dataLoggingCounter["sampling_type"]) == 2)
                                  .Single()["counter_info"] as IDictionary<string, object>;
            var cumulativeSessions = loggingCounters
                                     .Where(dataLoggingCounter => Convert.ToInt32(dataLoggingCounter["sampling_type"]) == 0 &&
                                                                  Convert.ToInt32(dataLoggingCounter["sessions_from_now"]) == 0)
                                     .Single()["counter_info"] as IDictionary<string, object>;

            return (currentSessions, cumulativeSessions);
        }

        /// <summary>
        /// Maps P1 to P4 to 0 to 3 and throws for any other value.
        /// </summary>
        public static int ToIndex(this ProgramSlot programSlot)
        {
            switch (programSlot)
            {
                case ProgramSlot.P1:
                    return 0;
                case ProgramSlot.P2:
                    return 1;
                case ProgramSlot.P3:
                    return 2;
                case ProgramSlot.P4:
                    return 3;
                default:
                    throw new ArgumentOutOfRangeException(nameof(programSlot), programSlot, null);
            }
        }

        /// <summary>
        /// Concurrent because it is static and shared by every caller. Building an XmlSerializer is
        /// costly, so each one is created once per type and reused.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> SerializerCache =
            new ConcurrentDictionary<Type, XmlSerializer>();

        public static string SerializeObject<T>(this T toSerialize)
        {
            // Uses the runtime type rather than T, so derived types serialize with their own
            // members. The extra types let the serializer handle these property subtypes when they
            // appear in base-typed members. One serializer is kept per runtime type.
            var xmlSerializer = SerializerCache.GetOrAdd(toSerialize.GetType(), type => new XmlSerializer(type,
                                                  new[]
                                                  {
                                                      typeof(StringProperty),
                                                      typeof(BooleanProperty),
                                                      typeof(IntProperty),
                                                      typeof(DoubleProperty),
                                                      typeof(VersionProperty),
                                                      typeof(UIntProperty),
                                                      typeof(DateTimeProperty),
                                                      typeof(SpectrumProperty),
                                                      typeof(VectorDoubleProperty),
                                                      typeof(MatrixDoubleProperty),
                                                      typeof(VectorIntProperty),
                                                      typeof(MatrixIntProperty),
                                                      typeof(VectorStringProperty)
                                                  })); // Intentionally didn't use the Xml-helper in Galmeria.Phoenix.Core, because we wanted to be sure to be able to deserialize

            // The writer is disposed after the XML text has been read out of it.
            using (var textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize);

                return textWriter.ToString();
            }
        }

        public static ulong Sum(this IEnumerable<ulong> list)
        {
            // Seeds with 0 so an empty sequence returns 0, and keeps the running total as ulong.
            return list.Aggregate<ulong, ulong>(0, (current, item) => current + item);
        }

        /// <summary>
        /// summer turns each int into its ulong contribution before adding, for example i =&gt;
        /// (ulong)i * 60.
        /// </summary>
        public static ulong Sum(this IEnumerable<int> list, Func<int, ulong> summer)
        {
            return list.Aggregate<int, ulong>(0, (current, item) => current + summer(item));
        }
    }
}
