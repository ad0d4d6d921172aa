namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    using Syrora.MpHal.LoggingInterface;
    using System;
    using System.Collections.Generic;

    /// <summary>With command object it is possible to send commands and receive reply. 
    /// Parameters are values send in and out of the command.
    /// Command is synchronous and will encode and decode the command when Execute is called.
    /// It is not thread safe.
    /// 
    /// <remarks> Single command cannot have more than one input or output of same name. But command can have
    /// input and output with same name.
    /// </remarks>
    /// </summary>
    public interface IHICommand
    {
        /// <summary>Get the name of the command.</summary>
        /// <value>The name of a specific command.</value>
        string Name { get;  }

        /// <summary>Set the command output. Updates are OR'ed to existing input.</summary>
        /// <param name="name">The output name.</param>
        /// <param name="value">The output value.</param>
        void SetOutput(string name, object value);

        /// <summary>Set the command input.</summary>
        /// <param name="name">The input name.</param>
        /// <param name="value">The input value.</param>
        void SetInput(string name, object value);

        /// <summary>Set the command inputs in the order of input defined in command map.</summary>
        /// <param name="values">Input values in specific input order.</param>
        void SetInputs(params object[] values);

        /// <summary>Gets the outputs. </summary>
        /// <returns>Values of the command outputs.</returns>
        object[] GetOutputs();

        /// <summary>Gets the value. </summary>
        /// <param name="name">The input name.</param>
        /// <returns>Value of the command output.</returns>
        T GetResult<T>(string name);

        /// <summary>Gets the input parameters. </summary>
        /// <returns>collection over command input parameters.</returns>
        IReadOnlyDictionary<string, object> Input { get; }

        /// <summary>Gets the output parameters. </summary>
        /// <returns>collection over command output parameters.</returns>
        IReadOnlyDictionary<string, object> Output { get; }

        /// <summary>Gets the output parameter. </summary>
        /// <returns>Dictionary of Name, value for the output parameters.</returns>
        IReadOnlyDictionary<string, Type> OutputParameterDefinitions { get; }

        /// <summary>Gets the input parameter. </summary>
        /// <returns>Dictionary of Name, value for the input parameters.</returns>
        IReadOnlyDictionary<string, Type> InputParameterDefinitions { get;  }

        /// <summary>
        /// Custom objects joined with the command.
		/// <remarks> Used for supplementing existing information in the Command.</remarks>
		/// </summary>
		object Context { get; set; }

        /// <summary>
        /// Returns true if the specified output parameter has an enum context.
        /// </summary>
        /// <param name="parameterName">The name of the output parameter.</param>
        /// <returns>True if the parameter has an enum context, false if not.</returns>
        bool HasOutputEnumerations(string parameterName);

        /// <summary>
        /// If the specified input parameter has an enumeration context, gets the name of that enumeration value.
        /// </summary>
        /// <param name="inputParameterName">The name of the input parameter.</param>
        /// <exception cref="Exceptions.MissingParameterException">Thrown when the name of the input parameter is null.</exception>
        /// <exception cref="Exceptions.UnknownParameterException">Thrown when the input parameter is unknown (i.e. not in the command map).</exception>
        /// <exception cref="System.ArgumentException">Thrown when the enumeration key is not recognized. Should never happen unless the input map for the command is bad.</exception>
        /// <returns>Name of the enum value (not the enum index).</returns>        
        string GetInputEnumValue(string inputParameterName);

        /// <summary>
        /// Returns true if this command has metadata (i.e. context of some sort) for its input parameters.
        /// To access the metadata, call GetInputEnumValue(string inputParameterName).
        /// </summary>
        bool HasInputMetadata { get; }

        /// <summary>
        /// Returns true if this command has metadata (i.e. context of some sort) for its output parameters.
        /// To access the metadata, call GetOutputEnumValue(string outputParameterName).
        /// </summary>
        bool HasOutputMetadata { get; }

        /// <summary>
        /// Returns true if the specified parameter (either input or output) has metadata.
        /// </summary>
        /// <param name="parameterName">The name of the parameter of interest.</param>
        /// <param name="metadata">The string value if found, null otherwise.</param>
        /// <returns>True if the parameter has metadata.</returns>
        bool TryGetMetadata(string parameterName, out string metadata);

        /// <summary>
        /// Commands that share an identifier can be grouped together when they are sent.
        /// </summary>
        int BundlingIdentifier { get;  set; }
    }
}
