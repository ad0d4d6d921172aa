/*
 * Command that takes the current fitting context and asks the clinical data manager to leave
 * pediatric fitting mode for that context's session. It is exported as a non-singleton with a
 * factory delegate, so each request gets a fresh instance. CanExecute is always true, and Execute
 * quietly does nothing when there is no usable context.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {

  [Export(typeof(UnconditionallyExitPediatricMode), IsSingleton = false)]
  public sealed class UnconditionallyExitPediatricMode : IPhoenixCommand {
    /// <summary>
    /// The container supplies this delegate, and each call creates a new instance.
    /// </summary>
    [ImportingFactory]
    public delegate UnconditionallyExitPediatricMode Factory();

    private readonly IClinicalDataManager clinicalDataManager;
    private readonly IFittingContextController fittingContextController;

    [ImportingConstructor]
    public UnconditionallyExitPediatricMode(IClinicalDataManager clinicalDataManager, IFittingContextController fittingContextController) {
      this.clinicalDataManager = clinicalDataManager;
      this.fittingContextController = fittingContextController;
    }

    /// <summary>
    /// This command shouldn't itself disable UI, since the commands provoking it, already check their own CanExecute
    /// </summary>
    public event System.EventHandler CanExecuteChanged = (e, k) => { };

    public string Id { get; } = "UnconditionallyExitPediatricFittingMode";

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) {
      var currentContext = this.fittingContextController.GetCurrentContext();

      // It returns without acting if there is no context, no client id, or a null or empty session
      // id.
      if (currentContext is null ||
          currentContext.ClientId == null ||
          string.IsNullOrEmpty(currentContext.FittingSessionId)) {
        return;
      }

      this.clinicalDataManager.UnconditionallyExitPediatricFittingMode(currentContext.FittingSessionId);
    }

    public bool IsAvailable() => true;
  }
}
