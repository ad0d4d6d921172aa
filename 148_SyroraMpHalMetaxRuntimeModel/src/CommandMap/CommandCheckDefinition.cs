/*
 * Ties a command definition to one of its parameters by name and an expected value. The
 * constructor requires both the definition and a non-empty parameter name, while the value may be
 * null. The parameter itself is resolved only when Outlet is read.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    public class CommandCheckDefinition
    {
        internal string ParameterName { get; }

        internal CommandDefinition Definition { get; }

        /// <summary>
        /// Looked up again through the definition's parameter specification on every read, so it
        /// reflects the current Parameters of the definition.
        /// </summary>
        internal ParameterDefinition Outlet => Definition.Parameters.GetParameter(ParameterName);

        internal object Value { get; private set; }

        internal CommandCheckDefinition(CommandDefinition commandDefinition, string parameterName, object value)
        {
            ArgumentNullException.ThrowIfNull(commandDefinition, nameof(commandDefinition));
            // An empty name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new ArgumentNullException(nameof(parameterName));
            }

            Definition = commandDefinition;
            ParameterName = parameterName;
            Value = value;
        }
    }
}
