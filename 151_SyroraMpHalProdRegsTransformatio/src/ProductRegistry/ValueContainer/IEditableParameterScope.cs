/*
 * A parameter scope that can also store a typed value under a ParameterKey.
 */
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal interface IEditableParameterScope : IParameterScope
    {
        void AddValue<T>(ParameterKey key, T value);
    }
}
