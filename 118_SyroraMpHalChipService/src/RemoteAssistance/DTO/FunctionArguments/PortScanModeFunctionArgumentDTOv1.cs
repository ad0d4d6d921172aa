namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// A wrapped version of PortScanModeDTO
    /// </summary>
    public class PortScanModeFunctionArgumentDTOv1 : FunctionArgumentDTOv1<PortScanModeDTOv1>
    {
    }
}
