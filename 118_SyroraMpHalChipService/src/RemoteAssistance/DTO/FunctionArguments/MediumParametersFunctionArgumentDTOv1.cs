namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// A wrapped version of MediumParameters
    /// </summary>
    public class MediumParametersFunctionArgumentDTOv1 : FunctionArgumentDTOv1<MediumParametersDTOv1>
    {
    }
}
