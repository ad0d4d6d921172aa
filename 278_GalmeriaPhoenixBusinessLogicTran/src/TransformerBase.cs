/*
 * Shared base for the forward and backward transformers, holding the HAL facade and the logger.
 * Its static helpers convert between digit strings and integer sequences, map a side to a numeric
 * code and copy jagged matrices into new double arrays.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    internal class TransformerBase : ILoggable
    {
        protected HardwareAbstractionModelFacade HalConfig;

        public ILogging Logging
        {
            get; 
            private set;
        }

        public TransformerBase(HardwareAbstractionModelFacade halConfig, ILogging logging)
        {
            this.Logging = logging;
            HalConfig = halConfig;
        }

        /// <summary>
        /// Each character is parsed as a single digit, so "123" gives {1, 2, 3}. Any non-digit
        /// character makes int.Parse throw, and null or empty input gives an empty list.
        /// </summary>
        protected static System.Collections.Generic.IEnumerable<int> Convert(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new System.Collections.Generic.List<int>();
            }

            return value.Select(ch => int.Parse(ch.ToString(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// The digits are concatenated with no separator, so {1, 23} gives "123", which reads back
        /// as {1, 2, 3}. Null gives an empty string.
        /// </summary>
        protected static string Convert(System.Collections.Generic.IEnumerable<int> value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.Aggregate(string.Empty, (System.Func<string, int, string>)((current, val) => current + val.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Left maps to 1 and every other value maps to 2.
        /// </summary>
        protected static int Convert(StrictSide side)
        {
            return side == StrictSide.Left ? 1 : 2;
        }

        /// <summary>
        /// Every row is cloned, so writing to the copy's elements leaves the source matrix
        /// unchanged.
        /// </summary>
        protected static double[][] CloneAsDoubleMatrix(double[][] matrix)
        {
            var matrixToReturn = new double[matrix.Length][];

            for (int index = 0; index < matrix.Length; index++)
            {
                matrixToReturn[index] = matrix[index].Clone() as double[];
            }

            return matrixToReturn;
        }

        /// <summary>
        /// Each int is widened to double into freshly allocated rows, and row lengths are kept, so
        /// ragged matrices stay ragged.
        /// </summary>
        protected static double[][] CloneAsDoubleMatrix(int[][] matrix)
        {
            var matrixToReturn = new double[matrix.Length][];

            for(int indexArray = 0; indexArray < matrix.Length; indexArray++)
            {
                matrixToReturn[indexArray] = new double[matrix[indexArray].Length];
                for (int indexVector = 0; indexVector < matrix[indexArray].Length; indexVector++)
                {
                    matrixToReturn[indexArray][indexVector] = matrix[indexArray][indexVector];
                }
            }

            return matrixToReturn;
        }
        
    }
}
