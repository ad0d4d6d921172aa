/*
 * Combines the IUICommand and IPhoenixCommand contracts into one detect-connect command type and
 * adds a parameterless Initialize operation.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.Application.CommonUI.Core;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IDetectConnectCommand : IUICommand, IPhoenixCommand
    {
        void Initialize();
    }
}
