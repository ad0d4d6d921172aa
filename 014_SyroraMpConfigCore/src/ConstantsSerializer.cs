/*
 * Produces a serialized copy of a constants XML element. Every Value under each direct Constant
 * child, and under each Axis inside Axes, is parsed according to the owning element's Type
 * attribute. Extractor turns it into a typed scalar, vector or matrix, and the Value is replaced
 * by one whose text is the MessagePackFormatter Base64 output. Rows and Cols attributes are
 * carried over onto the replacement, and each processed element is marked Format="Serialized". The
 * input is deep-copied first, so the caller's tree is left unchanged.
 */
namespace Syrora.MpConfig.Core
{
    using System;
    using System.Buffers.Binary;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Responsible for serializing the portfolio constants. 
    /// </summary>
    public static class ConstantsSerializer
    {
        /// <summary>
        /// Converts the XML portfolio page-11 format into a serialized format. 
        /// </summary>
        /// <param name="constantsDocument">The original document to convert.</param>
        public static XElement SerializeConstantsToBinary(this XElement constantsDocument)
        {
            var result = new XElement(constantsDocument);

            // A missing Axes element yields an empty sequence, so only Constant children are
            // processed.
            var axes = result.Element("Axes")?.Elements("Axis") ?? Enumerable.Empty<XElement>();

            foreach (var elementToConvert in result.Elements("Constant").Concat(axes))
            {
                ConvertValue(elementToConvert);
            }

            return result;
        }

        private static void ConvertValue(XElement elementToConvert)
        {
            var constantType = elementToConvert.Attribute("Type")?.Value;

            // ToList snapshots the Value elements first, because ReplaceWith changes the tree and
            // would otherwise disturb the lazy query being enumerated.
            foreach (var valueElement in elementToConvert.Elements("ValueGroups").Elements("ValueGroup").Elements("Value").ToList())
            {
                var replacement = GenerateReplacement(valueElement, constantType);

                valueElement.ReplaceWith(replacement);
            }

            // The marker is added even when no Value elements were found.
            elementToConvert.Add(new XAttribute("Format", "Serialized"));
        }

        private static XElement GenerateReplacement(XElement valueElement, string constantTypeName)
        {
            ArgumentNullException.ThrowIfNull(valueElement);

            // A missing Type attribute gives null, which falls to the default branch and throws
            // with an empty type name.
            switch (constantTypeName)
            {
                case "String":
                    return new XElement("Value", ExtractValue<string>(valueElement, Convert.ToString));

                case "Int":
                    return new XElement("Value", ExtractValue<int>(valueElement, Convert.ToInt32));

                case "Double":
                    return new XElement("Value", ExtractValue<double>(valueElement, Convert.ToDouble));

                case "Complex":
                    // A complex scalar is read as a vector of exactly two doubles.
                    return new XElement("Value", ExtractVector<double>(valueElement.Value, Convert.ToDouble, 2));

                case "VectorString":
                    return CreateVectorElement(valueElement, Convert.ToString, ExtractVector<string>);

                case "VectorInt":
                    return CreateVectorElement(valueElement, Convert.ToInt32, ExtractVector<int>);

                case "VectorDouble":
                    return CreateVectorElement(valueElement, Convert.ToDouble, ExtractVector<double>);

                case "VectorComplex":
                    // The Cols value passed in by CreateVectorElement arrives in the lambda
                    // parameter named rows and is forwarded as the column count. The row count is
                    // fixed at 2 and there is no transpose, so Cols=3 calls ExtractMatrix with
                    // rows=2 and columns=3.
                    return CreateVectorElement(valueElement, Convert.ToDouble, (s, func, rows) => ExtractMatrix(s, func, 2, rows, false));

                case "MatrixString":
                    // String, int, double and Spectrum matrices all share this path with transpose
                    // enabled.
                    return CreateMatrixElement(valueElement, Convert.ToString, true, ExtractMatrix);

                case "MatrixInt":
                    return CreateMatrixElement(valueElement, Convert.ToInt32, true, ExtractMatrix);

                case "MatrixDouble":
                case "Spectrum":
                    return CreateMatrixElement(valueElement, Convert.ToDouble, true, ExtractMatrix);

                case "MatrixComplex":
                    // Complex matrices use Extractor.ExtractMatrixComplex instead of a per-element
                    // converter, so they take a separate path that always transposes.
                    return ExtractMatrixComplex(valueElement);

                default:
                    throw new InvalidOperationException("Unknown type name: " + constantTypeName);
            }
        }

        private static string ExtractValue<T>(XElement valueElement, Func<string, IFormatProvider, T> converter)
        {
            // The Extractor result is serialized and returned as the text content of the new Value
            // element.
            var extractedValue = Extractor.Extract(valueElement.Value, converter);

            return SerializeToBinaryAndBase64Encode(extractedValue);
        }

        private static XElement CreateVectorElement<T>(XElement valueElement, Func<string, IFormatProvider, T> converter, Func<string, Func<string, IFormatProvider, T>, int, string> extractor)
        {
            // A missing Cols attribute throws NullReferenceException with a message, and a
            // non-integer Cols makes int.Parse throw.
            var colsAttribute =
                valueElement.Attribute("Cols")
                ?? throw new NullReferenceException("Expected attribute Cols.");

            var cols = int.Parse(colsAttribute.Value);

            // The extractor delegate decides the layout, so the same method serves plain vectors
            // and VectorComplex.
            var serializedValue = extractor.Invoke(valueElement.Value, converter, cols);

            var resultElement = new XElement("Value", serializedValue);
            resultElement.Add(new XAttribute("Cols", cols));
            return resultElement;
        }

        private static string ExtractVector<T>(
            string value,
            Func<string, IFormatProvider, T> converter,
            int columns)
        {
            var result = Extractor.ExtractVector(value, converter, columns);
            return SerializeToBinaryAndBase64Encode(result);
        }

        private static XElement CreateMatrixElement<T>(XElement valueElement, Func<string, IFormatProvider, T> converter, bool transpose, Func<string, Func<string, IFormatProvider, T>, int, int, bool, string> serializedValue)
        {
            // Both dimensions are required. The parsed integers, not the original attribute text,
            // are written back onto the result, so a value such as " 4" becomes "4".
            var rowsAttribute =
                valueElement.Attribute("Rows")
                ?? throw new NullReferenceException("Expected attribute rows.");

            var colsAttribute =
                valueElement.Attribute("Cols")
                ?? throw new NullReferenceException("Expected attribute cols.");

            var rows = int.Parse(rowsAttribute.Value);
            var cols = int.Parse(colsAttribute.Value);

            var serialized = serializedValue.Invoke(valueElement.Value, converter, rows, cols, transpose);
            var resultElement = new XElement("Value", serialized);
            resultElement.Add(new XAttribute("Rows", rows));
            resultElement.Add(new XAttribute("Cols", cols));
            return resultElement;
        }

        private static string ExtractMatrix<T>(
            string value,
            Func<string, IFormatProvider, T> converter,
            int rows,
            int columns,
            bool transpose)
        {
            // Extractor.ExtractMatrix takes columns before rows, the reverse of this method's own
            // parameter order, while Transpose below takes rows before columns.
            var result = Extractor.ExtractMatrix(value, converter, columns, rows);

            if (transpose)
            {
                result = Extractor.Transpose(result, rows, columns);
            }

            return SerializeToBinaryAndBase64Encode(result);
        }

        private static XElement ExtractMatrixComplex(XElement valueElement)
        {
            var rowsAttribute =
                valueElement.Attribute("Rows")
                ?? throw new NullReferenceException("Expected attribute rows.");

            var colsAttribute =
                valueElement.Attribute("Cols")
                ?? throw new NullReferenceException("Expected attribute cols.");

            var rows = int.Parse(rowsAttribute.Value);
            var cols = int.Parse(colsAttribute.Value);

            var matrix = Extractor.ExtractMatrixComplex(valueElement.Value, rows, cols);
            // Transposition here is unconditional, unlike ExtractMatrix where a flag controls it.
            matrix = Extractor.Transpose(matrix, rows, cols);

            var value = SerializeToBinaryAndBase64Encode(matrix);
            var resultElement = new XElement("Value", value);
            resultElement.Add(new XAttribute("Rows", rows));
            resultElement.Add(new XAttribute("Cols", cols));
            return resultElement;
        }

        /// <summary>
        /// Single point through which every scalar, vector and matrix result becomes Base64 text.
        /// </summary>
        private static string SerializeToBinaryAndBase64Encode<T>(T data) => MessagePackFormatter.SerializeAndBase64Encode(data);
    }
}
