using Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// A ChipCommand
    /// </summary>
    public class ChipCommandFunctionArgumentDTOv1 : FunctionArgumentDTOv1<ChipCommandDTOv1>
    {
    }
}
