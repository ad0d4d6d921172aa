namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// A communication states wrapped as argument
    /// </summary>
    public class CommunicationStatesFunctionArgumentDTOv1 : FunctionArgumentDTOv1<CommunicationStatesDTOv1>
    {
    }
}
