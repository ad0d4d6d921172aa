/*
 * Turns a parsed UDA XML root into a value of type T by driving a builder obtained from the
 * injected factory. Deserialize gets one builder per call and feeds it the header, then inputs,
 * outputs and locals, then the step tree, and finally asks it for the finished output. AddSteps
 * walks the steps depth first, handing every nested step list to the builder before the step that
 * holds it. GetStepType picks which builder method each step goes to. Missing lists count as
 * empty, and a step that cannot be classified throws and ends the build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Generic the deserializer.
/// </summary>
/// <typeparam name="T"></typeparam>
public class UdaSerializer<T>
{
    /// <summary>
    /// Each Deserialize call asks this factory for its builder, and the serializer itself holds no
    /// other state between calls.
    /// </summary>
    private readonly IUdaBuilderFactory<T> factory;

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaSerializer{T}"/> class.
    /// Serialization logic for UDA.
    /// </summary>
    /// <param name="factory">Consumer of the serialization output.</param>
    public UdaSerializer(IUdaBuilderFactory<T> factory)
    {
        // A null factory fails here, at construction, rather than later on the first Deserialize
        // call.
        ArgumentNullException.ThrowIfNull(factory);
        this.factory = factory;
    }

    /// <summary>
    /// Deserializes UDA XML into an in-memory object
    /// </summary>
    /// <param name="xmlRoot">Input UDA XML as an object.</param>
    /// <returns>The serialized output as an in-memory tree.</returns>
    public T Deserialize(UdaXmlRoot xmlRoot)
    {
        ArgumentNullException.ThrowIfNull(xmlRoot);
        // The builder is obtained per call, so two Deserialize calls do not share a builder
        // variable.
        var builder = this.factory.Create();

        // The header is handed over as the whole root object, before any input, output, local or
        // step reaches the builder.
        builder.AddHeaderInfo(xmlRoot);

        // Inputs are optional
        foreach (var input in xmlRoot.Inputs ?? Enumerable.Empty<InputXmlNode>())
            builder.AddInput(input);

        // Outputs are optional
        foreach (var output in xmlRoot.Outputs ?? Enumerable.Empty<OutputXmlNode>())
            builder.AddOutput(output);

        // Locals are optional
        foreach (var local in xmlRoot.Locals ?? Enumerable.Empty<LocalXmlNode>())
            builder.AddLocal(local);

        // A null Steps list is accepted and handled inside AddSteps as an empty list.
        AddSteps(builder, xmlRoot.Steps);

        // BuildOutput is reached only after every part was added; an exception from any step or
        // from GetStepType propagates and no output is returned.
        return builder.BuildOutput();
    }

    private static void AddSteps(IUdaBuilder<T> builder, IEnumerable<StepXmlNode> stepXmlNodes)
    {
        // The order is post-order: for a For step whose children are A and B, where B itself holds
        // C, the builder receives A, C, B, then For.
        foreach (var stepXmlnode in stepXmlNodes ?? Enumerable.Empty<StepXmlNode>())
        {
            // If the step has child steps e.g. For, While, If etc., process the child steps first
            if (stepXmlnode.Steps is not null)
            {
                // The recursion depth follows the nesting depth of the XML steps.
                AddSteps(builder, stepXmlnode.Steps);
            }

            // The default branch throws InvalidDataException for any step type value not listed in
            // the cases.
            switch (GetStepType(stepXmlnode))
            {
                case UdaStepType.FunctionTask:
                    builder.AddFunctionTask(stepXmlnode);
                    break;

                case UdaStepType.ProtocolTask:
                    builder.AddProtocolTask(stepXmlnode);
                    break;

                case UdaStepType.WorkflowTask:
                    builder.AddWorkflowTask(stepXmlnode);
                    break;

                case UdaStepType.Action:
                    builder.AddAction(stepXmlnode);
                    break;

                case UdaStepType.AssignValue:
                    builder.AddAssignValue(stepXmlnode);
                    break;

                case UdaStepType.AssignSource:
                    builder.AddAssignSource(stepXmlnode);
                    break;

                case UdaStepType.Do:
                    builder.AddDo(stepXmlnode);
                    break;

                case UdaStepType.Goto:
                    builder.AddGoto(stepXmlnode);
                    break;

                case UdaStepType.Proceed:
                    builder.AddProceed(stepXmlnode);
                    break;

                case UdaStepType.Return:
                    builder.AddReturn(stepXmlnode);
                    break;

                case UdaStepType.None:
                    builder.AddNone(stepXmlnode);
                    break;

                case UdaStepType.Increase:
                    builder.AddIncrease(stepXmlnode);
                    break;

                case UdaStepType.Decrease:
                    builder.AddDecrease(stepXmlnode);
                    break;

                case UdaStepType.Throw:
                    builder.AddThrow(stepXmlnode);
                    break;

                case UdaStepType.If:
                    builder.AddIf(stepXmlnode);
                    break;

                case UdaStepType.ElseIf:
                    builder.AddElseIf(stepXmlnode);
                    break;

                case UdaStepType.Else:
                    builder.AddElse(stepXmlnode);
                    break;

                case UdaStepType.While:
                    builder.AddWhile(stepXmlnode);
                    break;

                case UdaStepType.For:
                    builder.AddFor(stepXmlnode);
                    break;

                case UdaStepType.Break:
                    builder.AddBreak(stepXmlnode);
                    break;

                case UdaStepType.Continue:
                    builder.AddContinue(stepXmlnode);
                    break;

                default:
                    throw new InvalidDataException("The given step is not supported.");
            }
        }
    }

    /// <summary>
    /// Cracks behaviour flags used in the external UDA XML source serialization scheme to the properly
    /// addressable and well defined <see cref="UdaStepType"/> flag collection.
    /// </summary>
    /// <param name="step">An XML mapped step.</param>
    /// <returns>singular <see cref="UdaStepType"/> flag.</returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    private static UdaStepType GetStepType(StepXmlNode step)
    {
        // String fields take precedence over Behavior and are tested in this order, so a step with
        // both Action and FunctionTask set, or with Action set and Behavior If, becomes an Action.
        // A value that is only whitespace counts as absent.
        if (!string.IsNullOrWhiteSpace(step.Action))
            return UdaStepType.Action;

        if (!string.IsNullOrWhiteSpace(step.FunctionTask))
            return UdaStepType.FunctionTask;

        if (!string.IsNullOrWhiteSpace(step.ProtocolTask))
            return UdaStepType.ProtocolTask;

        if (!string.IsNullOrWhiteSpace(step.WorkflowTask))
            return UdaStepType.WorkflowTask;

        // For Evaluate, a null or empty Source gives AssignValue, while a Source of only spaces
        // gives AssignSource, because this test uses IsNullOrEmpty rather than IsNullOrWhiteSpace.
        // Any Behavior value not listed throws ArgumentOutOfRangeException.
        return step.Behavior switch
        {
            BehaviorKind.Goto => UdaStepType.Goto,
            BehaviorKind.Do => UdaStepType.Do,
            BehaviorKind.Return => UdaStepType.Return,
            BehaviorKind.Proceed => UdaStepType.Proceed,
            BehaviorKind.None => UdaStepType.None,
            BehaviorKind.Increase => UdaStepType.Increase,
            BehaviorKind.Decrease => UdaStepType.Decrease,
            BehaviorKind.Throw => UdaStepType.Throw,
            BehaviorKind.Evaluate => string.IsNullOrEmpty(step.Source) ? UdaStepType.AssignValue : UdaStepType.AssignSource,
            BehaviorKind.If => UdaStepType.If,
            BehaviorKind.ElseIf => UdaStepType.ElseIf,
            BehaviorKind.Else => UdaStepType.Else,
            BehaviorKind.While => UdaStepType.While,
            BehaviorKind.For => UdaStepType.For,
            BehaviorKind.Break => UdaStepType.Break,
            BehaviorKind.Continue => UdaStepType.Continue,
            _ => throw new ArgumentOutOfRangeException($"Behavior type is not handled: {step.Behavior.ToString()}"),
        };
    }
}
