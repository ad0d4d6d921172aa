/*
 * Registers the client audiogram module as a singleton IPhoenixModule. All of its behaviour comes
 * from ClientAudiogramModule, apart from the DefaultAudiogramType override.
 */
using Galmeria.Phoenix;
// using Galmeria.Phoenix.Sequencing;
// using Galmeria.Phoenix.Sequencing.StateChange;
// using Galmeria.Phoenix.Sequencing.Task;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.Localization;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.GenieViews.Reminders;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    [Export(
        new[] {typeof(IPhoenixModule)},
        IsSingleton = true
    )]
    public class ClientAudiogramGenieModule : ClientAudiogramModule
    {
        protected override AudiogramType DefaultAudiogramType { get; }

        // Composition supplies moduleSupport, and it is passed on to the base module unchanged.
        [ImportingConstructor]
        public ClientAudiogramGenieModule(
            IModuleSupport moduleSupport
            )
            : base(
                moduleSupport
            )
        {
        }
    }
}
