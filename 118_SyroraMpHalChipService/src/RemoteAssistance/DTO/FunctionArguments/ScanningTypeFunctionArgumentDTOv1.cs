namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// A wrapped ScanningType
    /// </summary>
    public class ScanningTypeFunctionArgumentDTOv1 : FunctionArgumentDTOv1<ScanningTypeDTOv1>
    {
    }
}
