using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport
{
    /// <summary>
    /// The brand's user instruction report module (179's UserInstructionReportModule is abstract and no part held a concrete one,
    /// so report "UserInstruction", which 174 PdfFileLogic and the print support render through the view named "UserInstructionView",
    /// had no view; written as its neighbour ClientReportGenieModule registers the client report).
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UserInstructionReportGenieModule : UserInstructionReportModule
    {
        [ImportingConstructor]
        public UserInstructionReportGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<UserInstructionReportView, UserInstructionReportGenieViewModel>("UserInstructionView", "ReportRegion");
        }
    }
}
