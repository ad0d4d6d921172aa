using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    using Uda;
    using Uda.Xml;

    /// <summary>
    /// The value may depend on the inputs that are passed in, so the same step can give different
    /// values per call.
    /// </summary>
    internal interface IStepArgument
    {
        /// <summary>
        /// Gets the value based on the argument type.
        /// </summary>
        /// <param name="inputs">The dictionary containing input feild values.</param>
        /// <returns>Value of the command arguments.</returns>
        object GetValue(IDictionary<string, object> inputs);
    }
}
