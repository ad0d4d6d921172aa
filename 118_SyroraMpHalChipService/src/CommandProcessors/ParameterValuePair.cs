/*
 * Pairs a chip parameter, fixed at construction, with a memory variable supplied by subclasses,
 * which also define how the value is set and read. CreateChipParameter returns a new parameter
 * copying path, type, scope, scope record and value.
 */
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    abstract class ParameterValuePair
    {
        internal abstract IVariable Variable { get; }
        internal ChipParameter Parameter { get; private set; }
        internal abstract void SetValue();
        internal abstract void GetValue();

        protected ParameterValuePair(ChipParameter parameter)
        {
            Parameter = parameter;
        }

        internal ChipParameter CreateChipParameter()
        {
            return new ChipParameter
            {
                Path = Parameter.Path,
                ParameterType = Parameter.ParameterType,
                Scope = Parameter.Scope,
                ScopeRecord = Parameter.ScopeRecord,
                Value = Parameter.Value
            };
        }
    }
}
