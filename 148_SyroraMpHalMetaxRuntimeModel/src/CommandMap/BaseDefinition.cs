/*
 * Abstract base holding what every definition shares: name, parameter specification, decoder,
 * codec string and service id.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal abstract class BaseDefinition
    {
        internal string Name { get; set; }
        internal ParameterSpecification Parameters { get; set; }
        internal IDecoder Decoder { get; set; }
        public string Codec { get; set; }
        internal int ServiceId { get; set; }
    }
}
