#nullable enable
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade {
  /// <summary>
  /// Puts the tinnitus sound of the current fitting session into the state the derived command names.
  /// </summary>
  internal abstract class MuteUnmuteTinnitusCommand : IPhoenixCommand {
    protected abstract bool IsMutedState { get; }

    public abstract string Id { get; }

    public event EventHandler? CanExecuteChanged = (object? sender, EventArgs args) => { };

    public bool CanExecute(object? parameter) {
      return true;
    }

    public bool IsAvailable() {
      return true;
    }

    /// <summary>
    /// Without a current fitting session nothing is changed.
    /// </summary>
    public void Execute(object? parameter) {
      string? sessionId = ServiceLocator.Current.GetInstance<IFittingContextController>().GetCurrentContext()?.FittingSessionId;
      if (!string.IsNullOrEmpty(sessionId)) {
        ServiceLocator.Current.GetInstance<ITinnitusManager>().SetTinnitusMutedState(sessionId, IsMutedState);
      }
    }
  }
}
