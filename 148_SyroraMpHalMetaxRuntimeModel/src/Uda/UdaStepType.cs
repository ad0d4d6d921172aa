namespace Syrora.MpHal.MetaxRuntimeModel.Uda
{
	/// <summary>
	/// Enumeration of the different supported step types for Uda workflows.
	/// </summary>
	public enum UdaStepType
	{
		/// <summary>
		/// Function task
		/// </summary>
		FunctionTask,

		/// <summary>
		/// Protocol task
		/// </summary>
		ProtocolTask,

		/// <summary>
		/// Workflow task
		/// </summary>
		WorkflowTask,

		/// <summary>
		/// Action
		/// </summary>
		Action,

		/// <summary>
		/// Goto
		/// </summary>
		Goto,

		/// <summary>
		/// Do
		/// </summary>
		Do,

		/// <summary>
		/// Return
		/// </summary>
		Return,

		/// <summary>
		/// Proceed
		/// </summary>
		Proceed,

		/// <summary>
		/// Assign value
		/// </summary>
		AssignValue,

		/// <summary>
		/// Assign sources
		/// </summary>
		AssignSource,

		/// <summary>
		/// None
		/// </summary>
		None,

		/// <summary>
		/// Increase
		/// </summary>
		Increase,

		/// <summary>
		/// Decrease
		/// </summary>
		Decrease,

		/// <summary>
		/// Throw
		/// </summary>
		Throw,

		/// <summary>
		/// If
		/// </summary>
		If,

		/// <summary>
		/// Else if
		/// </summary>
		ElseIf,

		/// <summary>
		/// Else
		/// </summary>
		Else,

		/// <summary>
		/// While
		/// </summary>
		While,

		/// <summary>
		/// For
		/// </summary>
		For,

		/// <summary>
		/// Break
		/// </summary>
		Break,

		/// <summary>
		/// Continue
		/// </summary>
		Continue,

		/// <summary>
		/// Function task, under the name the workflow processor uses.
		/// </summary>
		Function = FunctionTask
	}

    /// <summary>
    /// Functions types  exported by newer uda file.
    /// </summary>
    public enum FunctionType
    {
        /// <summary>
        /// ActionsHelper
        /// </summary>
        ActionsHelper,
        /// <summary>
        /// EffectsWorker
        /// </summary>
        EffectsWorker
    }
}
