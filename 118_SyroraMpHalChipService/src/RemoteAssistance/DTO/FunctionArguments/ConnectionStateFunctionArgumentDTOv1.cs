namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// ConnectionState as argument
    /// </summary>
    public class ConnectionStateFunctionArgumentDTOv1 : FunctionArgumentDTOv1<ConnectionStateDTOv1>
    {
    }
}
