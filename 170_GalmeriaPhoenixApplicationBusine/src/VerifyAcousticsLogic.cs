/*
 * Decides when to prompt the user to verify acoustics for the current fitting session. The
 * navigation entry point prompts only when the "CanExecuteAutoConnect" condition evaluates to
 * false. The post-connection entry point prompts only when the session summary reports the Test
 * fitting mode. Both entry points go through AskToVerify, which shows the modal
 * "VerifyAcousticsView" confirmation only if the acoustics manager reports that the session's
 * acoustics are not yet verified.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {

  /// <summary>
  /// Initiates verify acoustics logic
  /// </summary>
  public sealed class VerifyAcousticsLogic {

    private readonly IFittingContextController fittingContextController;
    private readonly IAcousticsManager acousticsManager;
    private readonly IConfirmationService confirmationService;
    private readonly IConditionCatalog conditionCatalog;
    private readonly ISessionManager sessionManager;

    public VerifyAcousticsLogic(IFittingContextController fittingContextController, IAcousticsManager acousticsManager, IConfirmationService confirmationService, IConditionCatalog conditionCatalog, ISessionManager sessionManager) {
      this.fittingContextController = fittingContextController;
      this.acousticsManager = acousticsManager;
      this.confirmationService = confirmationService;
      this.conditionCatalog = conditionCatalog;
      this.sessionManager = sessionManager;
    }

    public void VerifyAcousticsDuringNavigation() {
      var currentFittingSessionId = this.fittingContextController.GetCurrentContext()?.FittingSessionId;

      // The catalog returns an object that is cast to Func<object, bool> and invoked with null; if
      // the object is some other type, the cast throws InvalidCastException.
      if (!string.IsNullOrEmpty(currentFittingSessionId) && !((Func<object, bool>)this.conditionCatalog.GetCondition("CanExecuteAutoConnect"))(null)) {
        AskToVerify(currentFittingSessionId);
      }
    }

    public void VerifyAcousticsAfterConnection() {
      var currentFittingSessionId = this.fittingContextController.GetCurrentContext()?.FittingSessionId;

      // A null session summary makes this comparison false, so no prompt appears.
      if (!string.IsNullOrEmpty(currentFittingSessionId) && this.sessionManager.GetSessionSummary(currentFittingSessionId)?.FittingMode == Galmeria.Phoenix.BusinessLogic.FittingMode.Test) {
        AskToVerify(currentFittingSessionId);
      }
    }

    private void AskToVerify(string currentFittingSessionId) {
      // This repeats the session id check, so the method is also safe to call on its own; an
      // already verified session never sees the modal.
      if (!string.IsNullOrEmpty(currentFittingSessionId) && !this.acousticsManager.AreAcousticsVerified(currentFittingSessionId)) {
        this.confirmationService.Builder()
          .UseConfirmationView("VerifyAcousticsView")
          .ShowModal();
      }
    }

  }

}
