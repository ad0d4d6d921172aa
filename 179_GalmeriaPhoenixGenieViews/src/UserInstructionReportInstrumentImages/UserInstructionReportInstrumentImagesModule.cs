using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReportInstrumentImages
{
    /// <summary>
    /// Module used to structure the instrument images related to the UserInstructionReport
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UserInstructionReportInstrumentImagesModule : Module
    {
        /// <summary>
        /// Constructor of UserInstructionReportInstrumentImagesModule
        /// </summary>
        /// <param name="moduleSupport">Module support dependency injection</param>
        [ImportingConstructor]
        public UserInstructionReportInstrumentImagesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initialize module
        /// </summary>
        public override void Initialize()
        {
            // Registers the images view under the key "UserInstructionReportInstrumentImagesView"
            // in "ReportRegion". The key is a string, so any code that requests this view by name
            // must use exactly the same text.
            RegisterViewFactory<UserInstructionReportInstrumentImagesView, UserInstructionReportInstrumentImagesViewModel>("UserInstructionReportInstrumentImagesView", "ReportRegion");
        }
    }
}
