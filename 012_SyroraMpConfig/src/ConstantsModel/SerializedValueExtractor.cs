/*
 * Decodes a Base64 XML value and deserializes it with MessagePack into the type named by typeName.
 * It accepts the same thirteen names as RawValueExtractor, and complex values arrive as double
 * arrays that are rebuilt into Complex.
 */
using System.Xml.Linq;
using MessagePack;

namespace Syrora.MpConfig.ConstantsModel;

internal static class SerializedValueExtractor
{
    internal static T ExtractSerializedValue<T>(XElement valueElement, string typeName)
    {
        // Decoding happens before the switch, so invalid Base64 throws FormatException even when
        // the type name is unknown.
        var data = Convert.FromBase64String(valueElement.Value);

        T serializedValue;
        switch (typeName)
        {
            case "String":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<string>(data);
                break;
            case "Int":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<int>(data);
                break;
            case "Double":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double>(data);
                break;
            case "VectorString":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<string[]>(data);
                break;
            case "VectorInt":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<int[]>(data);
                break;
            case "VectorDouble":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double[]>(data);
                break;
            case "MatrixString":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<string[][]>(data);
                break;
            case "MatrixInt":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<int[][]>(data);
                break;
            case "MatrixDouble":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double[][]>(data);
                break;
            case "Spectrum":
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double[][]>(data);
                break;
            case "Complex":
                var doubleArry = MessagePackSerializer.Deserialize<double[]>(data);
                // Element 0 is the real part and element 1 the imaginary part. An array with fewer
                // than two entries throws IndexOutOfRangeException.
                serializedValue = (T)(object)new System.Numerics.Complex(doubleArry[0], doubleArry[1]);
                break;
            case "VectorComplex":
                // Each inner pair becomes one Complex; for example, [[1,2],[3,4]] gives {1+2i,
                // 3+4i}.
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double[][]>(data)
                    .Select(x => new System.Numerics.Complex(x[0], x[1])).ToArray();
                break;
            case "MatrixComplex":
                // Three levels are used here: rows, then entries, then real/imaginary pairs.
                // Unlike the raw path, no transpose is applied.
                serializedValue = (T)(object)MessagePackSerializer.Deserialize<double[][][]>(data)
                    .Select
                    (
                        row => row.Select(x => new System.Numerics.Complex(x[0], x[1])).ToArray()
                    ).ToArray();
                break;
            default:
                throw new InvalidOperationException($"Unknown type name: {typeName}");    
        }

        return serializedValue;
    }
}
