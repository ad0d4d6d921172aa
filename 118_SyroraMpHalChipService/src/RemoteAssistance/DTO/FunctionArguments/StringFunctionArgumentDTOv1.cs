namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    ///  A string value
    /// </summary>
    public class StringFunctionArgumentDTOv1 : FunctionArgumentDTOv1<string>
    {
    }
}
