/*
 * Decodes a Base64 MessagePack payload held in an XML element's text into the type named by a type
 * string. Scalars, vectors and matrices deserialize directly to string, int or double values and
 * arrays. Complex kinds are stored as arrays of two doubles and rebuilt into Complex values.
 * Unlike the raw path, no sizes are read from attributes and nothing is transposed.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using MessagePack;

namespace Syrora.MpConfig.ConstantsModel;

internal static class SerializedValueExtractor
{
    /// <summary>
    /// As in the raw path, T must match the type name or the boxed result fails its cast with
    /// InvalidCastException; unknown names throw InvalidOperationException.
    /// </summary>
    internal static T ExtractSerializedValue<T>(XElement valueElement, string typeName)
    {
        // Invalid Base64 text throws FormatException before any type dispatch happens.
        byte[] bytes = Convert.FromBase64String(valueElement.Value);

        return typeName switch
        {
            "String" => (T)(object)MessagePackSerializer.Deserialize<string>(bytes),
            "Int" => (T)(object)MessagePackSerializer.Deserialize<int>(bytes),
            "Double" => (T)(object)MessagePackSerializer.Deserialize<double>(bytes),
            "VectorString" => (T)(object)MessagePackSerializer.Deserialize<string[]>(bytes),
            "VectorInt" => (T)(object)MessagePackSerializer.Deserialize<int[]>(bytes),
            "VectorDouble" => (T)(object)MessagePackSerializer.Deserialize<double[]>(bytes),
            "MatrixString" => (T)(object)MessagePackSerializer.Deserialize<string[][]>(bytes),
            "MatrixInt" => (T)(object)MessagePackSerializer.Deserialize<int[][]>(bytes),
            "MatrixDouble" or "Spectrum" => (T)(object)MessagePackSerializer.Deserialize<double[][]>(bytes),
            "Complex" =>
                MessagePackSerializer.Deserialize<double[]>(bytes) is var complex
                    ? (T)(object)new Complex(complex[0], complex[1])
                    : default!,
            "VectorComplex" =>
                (T)(object)MessagePackSerializer.Deserialize<double[][]>(bytes)
                    .Select(x => new Complex(x[0], x[1]))
                    .ToArray(),
            "MatrixComplex" =>
                (T)(object)MessagePackSerializer.Deserialize<double[][][]>(bytes)
                    .Select(row => row.Select(x => new Complex(x[0], x[1])).ToArray()).ToArray(),
            _ => throw new InvalidOperationException($"Unknown type name: {typeName}")
        };
    }
}
