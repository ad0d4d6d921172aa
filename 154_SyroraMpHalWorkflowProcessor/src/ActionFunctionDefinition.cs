/*
 * Carries one function from the action bindings: its name, path, optional helper name, the model
 * properties it was built for, and optional input and output specifications. One constructor takes
 * the values directly; the other builds them from FunctionXml against a shared variables
 * collection.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.WorkflowProcessor.Xml;

namespace Syrora.MpHal.WorkflowProcessor;

/// <summary>
/// This class contains the information about action function used in actionBindings.
/// </summary>
public class ActionFunctionDefinition
{
    public string Path { get; }

    public string Name { get; }

    public string? HelperName { get; }

    public IReadOnlyDictionary<string, object> HiidProperties { get; }

    public ParameterSpecification? InputDefinition { get; }

    public ParameterSpecification? OutputDefinition { get; }

    /// <summary>
    /// HelperName stays null here, and the input and output specifications are null unless they are
    /// given.
    /// </summary>
    public ActionFunctionDefinition(IReadOnlyDictionary<string, object> hiidProperties, string name, string path, ParameterSpecification? input = null, ParameterSpecification? output = null)
    {
        this.HiidProperties = hiidProperties;
        this.Name = name;
        this.Path = path;
        this.InputDefinition = input;
        this.OutputDefinition = output;
    }

    /// <summary>
    /// Only functionXml is checked for null; the hiid properties and the variables collection are
    /// passed through unchecked.
    /// </summary>
    public ActionFunctionDefinition(IReadOnlyDictionary<string, object> hiidProperties, FunctionXml functionXml, VariablesCollection variablesCollection)
    {
        ArgumentNullException.ThrowIfNull(functionXml, nameof(functionXml));

        this.Name = functionXml.Name;
        this.Path = functionXml.Path;
        this.HelperName = functionXml.HelperName;
        this.HiidProperties = hiidProperties;
        this.InputDefinition = new ParameterSpecification(functionXml.Inputs, variablesCollection, Directions.In);
        this.OutputDefinition = new ParameterSpecification(functionXml.Outputs, variablesCollection, Directions.Out);
    }
}
