/*
 * Gives read access to the general scope and to the sequence of program scopes.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal interface IValueLookup
    {
        IParameterScope GetGeneralScope();
        IEnumerable<IProgramParameterScope> GetProgramScopes();
    }
}
