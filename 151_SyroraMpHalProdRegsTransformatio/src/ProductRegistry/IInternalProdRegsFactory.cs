/*
 * Creates an internal registry from hiidProperties, either with an explicit Version or with no
 * version given.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IInternalProdRegsFactory
    {
        IInternalProdRegs Create(IReadOnlyDictionary<string, object> hiidProperties);
        IInternalProdRegs Create(IReadOnlyDictionary<string, object> hiidProperties, Version version);
    }
}
