/*
 * Declares a decoder that turns a byte payload plus parameters into a read-only name-to-value map,
 * optionally with a logger and an operation name.
 */
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal interface IDecoder
    {
        IReadOnlyDictionary<string, object> Decode(IEnumerable<byte> payload, IReadOnlyDictionary<string, object> parameters);
        IReadOnlyDictionary<string, object> Decode(IEnumerable<byte> payload, IReadOnlyDictionary<string, object> parameters, ILogger logger, string operationName);
    }
}
