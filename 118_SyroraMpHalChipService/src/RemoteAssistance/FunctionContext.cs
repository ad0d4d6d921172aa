namespace Syrora.MpHal.ChipService.RemoteAssistance;

/// <summary>
/// Provides context for a transport function to execute, when invoked by the remote HAL.
/// </summary>
internal class FunctionContext
{
    public string? OriginalPayload { get; set; }

    public HalFunctionPackage? OriginalPackage { get; set; }

    /// <summary>
    /// These read through OriginalPackage, which must be set before either property is used or they
    /// throw.
    /// </summary>
    public string? Port => this.OriginalPackage.Port;

    public FunctionArgument[]? Arguments => this.OriginalPackage.Arguments;
}
