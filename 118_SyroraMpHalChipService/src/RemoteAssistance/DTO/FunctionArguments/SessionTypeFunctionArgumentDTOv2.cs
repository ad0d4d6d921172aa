namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// SessionType as argument
    /// </summary>
    public class SessionTypeFunctionArgumentDTOv2 : FunctionArgumentDTOv1<SessionTypeDTOv2>
    {
    }
}
