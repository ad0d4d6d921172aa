namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

using System.Collections.Generic;
using System.Threading.Tasks;


/// <summary>
/// Base class for instances that represent argument source or value
/// </summary>
public abstract class UdaArgumentBase : IUdaArgument
{
    /// <summary>
    /// Get the value argument
    /// </summary>
    /// <param name="inputs">Input slots</param>
    /// <param name="context">Diagnostic service</param>
    /// <param name="stepName">Name of step being executed</param>
    public abstract object GetValue(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName);

    /// <inheritdoc/>
    public virtual Task<object> GetValueAsync(IDictionary<string, UdaParameter> inputs, IUdaContext context, string stepName)
    {
        // Synchronous by default; override when the value needs real asynchronous work.
        return Task.FromResult(this.GetValue(inputs, context, stepName));
    }

    /// <inheritdoc />
    public string Name { get; set; }

}
