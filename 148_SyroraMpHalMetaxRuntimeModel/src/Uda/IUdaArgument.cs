using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
    using Uda;
    using Uda.Xml;

    /// <summary>
    /// A workflow step argument, evaluated against the workflow inputs and context. The step name
    /// is passed along, for example for error reports.
    /// </summary>
    public interface IUdaArgument
    {
        string Name { get; }
        /// <summary>
        /// Gets the value based on the argument type.
        /// </summary>
        /// <param name="inputs">The input parameters.</param>
        /// <param name="context">The uda context.</param>
        /// <param name="stepName">Name of the step.</param>
        /// <returns>Value of the command arguments.</returns>
        object GetValue(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName);
        /// <summary>
		/// Gets the value based on the argument type.
		/// </summary>
		/// <param name="inputs">The input parameters.</param>
		/// <param name="context">The uda context.</param>
		/// <param name="stepName">Name of the step.</param>
		/// <returns>Value of the command arguments.</returns>
        Task<object> GetValueAsync(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName);
    }
}
