/*
 * Describes what a property manager handles: its .NET type, value kind and value format.
 */
using System;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    public interface IPropertyManagerMetadata
    {
        Type PropertyType { get; }
        KindType Kind { get; }
        FormatType Format { get; }
    }
}
