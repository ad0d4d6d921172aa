using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Represents an FunctionTask step in the UDA Step List
/// </summary>
public class UdaStepFunctionTask : UdaStep
{
    /// <summary>
    /// Gets or sets the function task.
    /// </summary>
    /// <value>
    /// The function task.
    /// </value>
    public string? FunctionTask { get; set; }

    /// <summary>
    /// Gets or sets the results.
    /// </summary>
    /// <value>
    /// The results.
    /// </value>
    public List<UdaResult>? Results { get; set; }

    /// <summary>
    /// The step type is fixed by the constructor and the setter is protected, so a FunctionTask
    /// step keeps its type for its whole life.
    /// </summary>
    public UdaStepFunctionTask()
        : base(UdaStepType.FunctionTask)
    {
    }

    public override string ToString()
    {
        // Invariant culture keeps the text the same on every machine; this is why Value on
        // AssignValue prints the same way regardless of locale.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', FunctionTask: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.FunctionTask, this.TargetSlot);
    }
}

/// <summary>
/// Represents an ProtocolTask step in the UDA Step List
/// </summary>
public class UdaStepProtocolTask : UdaStep
{
    /// <summary>
    /// Gets or sets the protocol task.
    /// </summary>
    /// <value>
    /// The protocol task.
    /// </value>
    public string? ProtocolTask { get; set; }

    /// <summary>
    /// Gets or sets the results.
    /// </summary>
    /// <value>
    /// The results.
    /// </value>
    public List<UdaResult>? Results { get; set; }

    public UdaStepProtocolTask()
        : base(UdaStepType.ProtocolTask)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', ProtocolTask: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.ProtocolTask, this.TargetSlot);
    }
}

/// <summary>
/// Represents an WorkflowTask step in the UDA Step List
/// </summary>
public class UdaStepWorkflowTask : UdaStep
{
    /// <summary>
    /// Gets or sets the WorkflowTask.
    /// </summary>
    /// <value>
    /// The Workflow task.
    /// </value>
    public string? WorkflowTask { get; set; }

    /// <summary>
    /// Gets or sets the results.
    /// </summary>
    /// <value>
    /// The results.
    /// </value>
    public List<UdaResult>? Results { get; set; }

    public UdaStepWorkflowTask()
        : base(UdaStepType.WorkflowTask)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', WorkflowTask: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.WorkflowTask, this.TargetSlot);
    }
}

/// <summary>
/// Represents an Action step in the UDA Step List
/// </summary>
public class UdaStepAction : UdaStep
{
    /// <summary>
    /// Gets or sets the action.
    /// </summary>
    /// <value>
    /// The action.
    /// </value>
    public string? Action { get; set; }

    public UdaStepAction()
        : base(UdaStepType.Action)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', Action: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.Action, this.TargetSlot);
    }
}

/// <summary>
/// Represents an AssignValue step in the UDA Step List
/// </summary>
internal class UdaStepAssignValue : UdaStep
{
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public object? Value { get; set; }

    public UdaStepAssignValue()
        : base(UdaStepType.AssignValue)
    {
    }

    public override string ToString()
    {
        // Value is an arbitrary object, so its part of this text comes from that object's own
        // ToString under the invariant culture.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', Value: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.Value, this.TargetSlot);
    }
}

/// <summary>
/// Represents an AssignSource step in the UDA Step List
/// </summary>
internal class UdaStepAssignSource : UdaStep
{
    /// <summary>
    /// Gets or sets the source slot.
    /// </summary>
    public string? SourceSlot { get; set; }

    public UdaStepAssignSource()
        : base(UdaStepType.AssignSource)
    {
    }

    public override string ToString()
    {
        // SourceSlot names the slot that is read, and TargetSlot names the slot that is written.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', SourceSlot: '{3}', TargetSlot: '{4}'", this.StepName, this.StepType, this.NextStep, this.SourceSlot, this.TargetSlot);
    }
}

/// <summary>
/// Represents an Goto step in the UDA Step List
/// </summary>
internal class UdaStepGoto : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepGoto()
        : base(UdaStepType.Goto)
    {
    }

    public override string ToString()
    {
        // PointStep is a step name, and steps are looked up by name in the workflow.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an If step in the UDA Step List
/// </summary>
internal class UdaStepIf : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepIf()
        : base(UdaStepType.If)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an ElseIf step in the UDA Step List
/// </summary>
internal class UdaStepElseIf : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepElseIf()
        : base(UdaStepType.ElseIf)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an Else step in the UDA Step List
/// </summary>
internal class UdaStepElse : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepElse()
        : base(UdaStepType.Else)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an Return step in the UDA Step List
/// </summary>
internal class UdaStepReturn : UdaStep
{
    public UdaStepReturn()
        : base(UdaStepType.Return)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}'", this.StepName, this.StepType, this.NextStep);
    }
}

/// <summary>
/// Represents an Proceed step in the UDA Step List
/// </summary>
internal class UdaStepProceed : UdaStep
{
    public UdaStepProceed()
        : base(UdaStepType.Proceed)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}'", this.StepName, this.StepType, this.NextStep);
    }
}

/// <summary>
/// Represents an Do step in the UDA Step List
/// </summary>
internal class UdaStepDo : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepDo()
        : base(UdaStepType.Do)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an None step in the UDA Step List
/// </summary>
public class UdaStepNone : UdaStep
{
    public UdaStepNone()
        : base(UdaStepType.None)
    {
    }

    public override string ToString()
    {
        // This output ends with two quote marks after NextStep, unlike the other step types.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}''", this.StepName, this.StepType, this.NextStep);
    }
}

/// <summary>
/// Represents an Increase step in the UDA Step List
/// </summary>
internal class UdaStepIncrease : UdaStep
{
    /// <summary>
    /// Gets or sets the source slot. Must be an int
    /// </summary>
    /// <value></value>
    public string? SourceSlot { get; set; }

    public UdaStepIncrease()
        : base(UdaStepType.Increase)
    {
    }

    public override string ToString()
    {
        // SourceSlot is expected to hold an int value; the type is not checked here.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', SourceSlot: '{3}'", this.StepName, this.StepType, this.NextStep, this.SourceSlot);
    }
}

/// <summary>
/// Represents an Decrease step in the UDA Step List
/// </summary>
internal class UdaStepDecrease : UdaStep
{
    /// <summary>
    /// Gets or sets the source slot. Must be an int
    /// </summary>
    public string? SourceSlot { get; set; }

    public UdaStepDecrease()
        : base(UdaStepType.Decrease)
    {
    }

    public override string ToString()
    {
        // SourceSlot is expected to hold an int value; the type is not checked here.
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', SourceSlot: '{3}'", this.StepName, this.StepType, this.NextStep, this.SourceSlot);
    }
}

/// <summary>
/// Represents an Throw step in the UDA Step List
/// </summary>
internal class UdaStepThrow : UdaStep
{
    public UdaStepThrow()
        : base(UdaStepType.Throw)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}'", this.StepName, this.StepType, this.NextStep);
    }
}

/// <summary>
/// Represents an While step in the UDA Step List
/// </summary>
internal class UdaStepWhile : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepWhile()
        : base(UdaStepType.While)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an For step in the UDA Step List
/// </summary>
internal class UdaStepFor : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepFor()
        : base(UdaStepType.For)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an Break step in the UDA Step List
/// </summary>
internal class UdaStepBreak : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepBreak()
        : base(UdaStepType.Break)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}

/// <summary>
/// Represents an Continue step in the UDA Step List
/// </summary>
internal class UdaStepContinue : UdaStep
{
    /// <summary>
    /// Gets or sets the point step.
    /// </summary>
    public string? PointStep { get; set; }

    public UdaStepContinue()
        : base(UdaStepType.Continue)
    {
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "StepName: '{0}', StepType: '{1}', NextStep: '{2}', PointStep: '{3}'", this.StepName, this.StepType, this.NextStep, this.PointStep);
    }
}
