namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// The DisconnectOptions as argument
    /// </summary>
    public class DisconnectOptionsFunctionArgumentDTOv1 : FunctionArgumentDTOv1<DisconnectOptionsDTOv1>
    {
    }
}
