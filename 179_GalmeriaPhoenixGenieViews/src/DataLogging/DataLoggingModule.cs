using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLogging
{
    /// <summary>
    /// Defines the DataLogging module
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    [ZENTATRAObsolete]
    public class DataLoggingModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataLoggingModule" /> class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public DataLoggingModule(
            IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Registers the data logging container view in MainRegion; the null argument means no
        /// set-up runs on the created view model.
        /// </summary>
        public override void Initialize()
        {
            RegisterViewFactory<DataLoggingView, DataLoggingViewModel>("DataLoggingView", "MainRegion", null);
        }
    }
}
