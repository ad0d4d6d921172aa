/*
 * Builds the module controller for a REM session from two choices, standalone or Noah4 hosting and
 * UI or no-UI show mode. Before handing the controller back, it hooks the caller's callback to the
 * controller's REM service. The dependencies are injected once into this singleton and passed to
 * whichever of the four controllers is built.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.Noah4Module;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.StandaloneModule;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.ApplicationService.LoggingService;

/// <summary>
/// An implementation to assume the responsibility to create a module controller.
/// </summary>
[Export(typeof(IModuleControllerFactory), IsSingleton = true)]
public class IMC2ModuleControllerFactory : IModuleControllerFactory
{
  /// <summary>
  /// May be null, and each controller then gets a null logger through the ?. calls.
  /// </summary>
  private readonly ILogging<IMC2ModuleControllerFactory>? loggerFactory;
  private readonly IRemProgressDataConverter remProgressDataConverter;
  private readonly INoahModuleAccessor noahModuleAccessor;
  private readonly IRemSystemManagerHelper remSystemManagerHelper;
  private readonly ILoggingConfigurationProvider loggingConfigurationProvider;

  /// <summary>
  /// Initializes a new instance of the <see cref="IMC2ModuleControllerFactory"/> class.
  /// </summary>
  /// <param name="remProgressDataConverter">A <see cref="IRemProgressDataConverter" />.</param>
  /// <param name="noahModuleAccessor">A <see cref="INoahModuleAccessor" />.</param>
  /// <param name="remSystemManagerHelper">A <see cref="IRemSystemManagerHelper" />.</param>
  /// <param name="loggingConfigurationProvider">A <see cref="ILoggingConfigurationProvider"/>.</param>
  /// <param name="loggerFactory">A <see cref="ILogging{T}"/>.</param>
  [ImportingConstructor]
  public IMC2ModuleControllerFactory(IRemProgressDataConverter remProgressDataConverter, INoahModuleAccessor noahModuleAccessor, IRemSystemManagerHelper remSystemManagerHelper, ILoggingConfigurationProvider loggingConfigurationProvider, ILogging<IMC2ModuleControllerFactory> loggerFactory)
  {
    this.remProgressDataConverter = remProgressDataConverter;
    this.noahModuleAccessor = noahModuleAccessor;
    this.remSystemManagerHelper = remSystemManagerHelper;
    this.loggingConfigurationProvider = loggingConfigurationProvider;
    this.loggerFactory = loggerFactory;
  }

  /// <inheritdoc/>
  public IModuleController Create(IRemServiceCallback remServiceCallback, bool isStandalone, RemShowMode remShowMode)
  {
    // Any RemShowMode other than UI gives a no-UI controller; for example, isStandalone false with
    // a non-UI mode gives NoUiNoah4Module. Only the no-UI controllers take the progress data
    // converter, only the standalone ones take the logging configuration provider, and only the
    // Noah4 ones take the module accessor.
    IModuleController moduleController;
    if (isStandalone)
    {
      moduleController = remShowMode == RemShowMode.UI
        ? new FullUiStandaloneModule(this.remSystemManagerHelper, this.loggingConfigurationProvider, this.loggerFactory?.CreateLogger<FullUiStandaloneModule>())
        : new NoUiStandaloneModule(this.remProgressDataConverter, this.remSystemManagerHelper, this.loggingConfigurationProvider, this.loggerFactory?.CreateLogger<NoUiStandaloneModule>());
    }
    else
    {
      moduleController = remShowMode == RemShowMode.UI
        ? new FullUiNoah4Module(this.noahModuleAccessor, this.remSystemManagerHelper, this.loggerFactory?.CreateLogger<FullUiNoah4Module>())
        : new NoUiNoah4Module(this.remProgressDataConverter, this.noahModuleAccessor, this.remSystemManagerHelper, this.loggerFactory?.CreateLogger<NoUiNoah4Module>());
    }

    // Subscribing here means the callback is attached before any caller can start work on the
    // returned controller.
    moduleController.RemService.Subscribe(remServiceCallback);
    return moduleController;
  }
}
