namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    ///  An integer value
    /// </summary>
    public class IntFunctionArgumentDTOv1 : FunctionArgumentDTOv1<int>
    {
    }
}
