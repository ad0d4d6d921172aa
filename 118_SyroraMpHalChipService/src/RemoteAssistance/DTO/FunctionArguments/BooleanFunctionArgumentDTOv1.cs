namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    ///  A boolean value
    /// </summary>
    public class BooleanFunctionArgumentDTOv1 : FunctionArgumentDTOv1<bool>
    {
    }
}
