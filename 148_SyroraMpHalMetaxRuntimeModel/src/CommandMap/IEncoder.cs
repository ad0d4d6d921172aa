/*
 * Declares an encoder that turns named parameters into bytes, optionally with a logger and
 * operation name, and reports an expected result length.
 */
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal interface IEncoder
    {
        byte[] Encode(IDictionary<string, object> parameters);
        byte[] Encode(IDictionary<string, object> parameters, ILogger logger, string operationName);
        int ResultLength { get; }
    }
}
