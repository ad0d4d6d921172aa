/*
 * Describes an event by name, byte event code and service id, and decodes a response byte sequence
 * into named output values.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    using System.Collections.Generic;

    public interface IHIEvent
	{
        string Name { get;}
        byte EventCode { get; }
        int ServiceId { get; }
        IEnumerable<string> OutputParameterDefinitions { get; }

        IReadOnlyDictionary<string, object> DecodeOutput(IEnumerable<byte> response);
    }
}
