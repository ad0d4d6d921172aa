namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    ///  A wrapped ConnectionOption
    /// </summary>
    public class ConnectionOptionFunctionArgumentDTOv1 : FunctionArgumentDTOv1<ConnectionOptionDTOv1>
    {
    }
}
