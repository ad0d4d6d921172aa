/*
 * Fluent builder for alert bar view models, where each With call returns the builder so calls can
 * be chained before Build.
 */
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

public interface IAlertBarViewModelBuilder
{
    IAlertBarViewModelBuilder WithCustomPriorities(AlertPriorities priorities);
    
    IAlertBarViewModelBuilder WithCustomInteraction(AppMessageId messageId, Func<Task> customInteraction);
    
    IAlertBarViewModelBuilder WithMessageFilter(AppMessageId messageId, AppMessageFilter appMessageFilter);

    IAlertBarViewModelBuilder WithSuspensionStream(IObservable<bool> suspensionStream);

    /// <summary>
    /// When omitted, the compiler fills callerContext with the calling source file's path.
    /// </summary>
    IAlertBarViewModel Build([CallerFilePath] string callerContext = "");
}
