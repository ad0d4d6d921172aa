namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// InstrumentDetails as argument
    /// </summary>
    public class InstrumentDetailsFunctionArgumentDTOv1 : FunctionArgumentDTOv1<InstrumentDetailsDTOv1>
    {
    }
}
