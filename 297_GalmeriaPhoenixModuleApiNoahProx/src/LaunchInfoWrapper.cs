using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

/// <summary>
/// Resolves the action this module was launched with, falling back to command line arguments when
/// the proxy cannot.
/// </summary>
internal sealed class LaunchInfoWrapper : ILaunchInfo
{
    private readonly NamedPipeCommunication npc;
    private readonly INoahCommandLineArgumentsProvider noahCommandLineArgumentsProvider;

    public LaunchInfoWrapper(NamedPipeCommunication npc, INoahCommandLineArgumentsProvider noahCommandLineArgumentsProvider)
    {
        this.npc = npc;
        this.noahCommandLineArgumentsProvider = noahCommandLineArgumentsProvider;
    }

    public async System.Threading.Tasks.Task<IAction> GetAction()
    {
        var getAction = new CommandDto { Command = CommandType.LaunchInfoGetAction };
        // The proxy may answer with null instead of failing.
        var actionDto = await this.npc.CallThatReturnsObject<ActionDto>(getAction);

        // proxy may return NULL (e.g. when the launch file cannot be found which e.g. happens when the action is launched after the bootup routine)
        if (actionDto is null)
        {
            // given that this fails, we will force fetch action here
            actionDto = await this.TryGetLaunchInfoFromCommandLine();

            // as we cannot resolve the launch action, we will return null here
            if (actionDto is null)
            {
                return null;
            }
        }

        // Only reached with a non-null DTO, so the wrapper never wraps null.
        return new ActionWrapper(actionDto, this.npc);
    }

    /// <summary>
    /// Returns null without contacting the proxy when the command line carries no usable action id.
    /// </summary>
    private async System.Threading.Tasks.Task<Office.NamedPipeImcProxy.Dto.ActionDto> TryGetLaunchInfoFromCommandLine()
    {
        // retrieve arguments that are not covered by current application architecture
        var noahArguments = this.noahCommandLineArgumentsProvider.GetNoahArguments();

        // no valid action id found
        if (!noahArguments.ActionId.HasValue)
        {
            return null;
        }

        // given that this fails, we will force fetch action here
        var forceGetAction = new CommandDto { Command = CommandType.GetAction };
        // Uses the first action id found on the command line; later ones are ignored by the
        // parser.
        forceGetAction.Arguments.Add("actionId", noahArguments.ActionId.Value);

        return await this.npc.CallThatReturnsObject<ActionDto>(forceGetAction);
    }
}
