namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// SessionType as argument
    /// </summary>
    public class SessionTypeFunctionArgumentDTOv1 : FunctionArgumentDTOv1<SessionTypeDTOv1>
    {
    }
}
