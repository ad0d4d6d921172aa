namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    ///  A wrapped ConnectionOptions 
    /// </summary>
    public class ConnectionOptionsFunctionArgumentDTOv1 : FunctionArgumentDTOv1<ConnectionOptionsDTOv1>
    {
    }
}
