namespace Syrora.MpHal.ChipService;

/// <summary>
/// Execution context of the interactive session: the general operations, open only to the
/// interactive command processors.
/// </summary>
internal interface IExecutionContextInteractive : IExecutionContextGeneral
{
}
