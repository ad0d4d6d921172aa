/*
 * Shows modal entertainment views per category and hands each view model the IShouldClose object
 * supplied by the caller. Register<T> sets up a view factory and an open command for a category.
 * Show, ShowAsync or the command store the IShouldClose under the category key and activate the
 * view, and the view-model callback takes it back out of the map. For the Disconnecting category
 * the object is evaluated first, and the view is skipped when it already reports that it should
 * close.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Entertainment
{
    public abstract class EntertainmentModuleBase : Module, IEntertainmentViewController, ILoggable
    {
        protected const string ViewSuffix = "EntertainmentView";

        private const string CommandPrefix = "Open";
        private const string CommandSuffix = "Entertainment";

        private readonly Lazy<IViewController> viewController;

        private readonly Lazy<ILogging<EntertainmentModuleBase>> logging;
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Maps a category name to the IShouldClose waiting for the next view model of that
        /// category; it is filled before activation and emptied by the callback.
        /// </summary>
        private readonly IDictionary<string, IShouldClose> shouldCloseMap = new Dictionary<string, IShouldClose>();

        public EntertainmentModuleBase(Lazy<IViewController> viewController, IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<EntertainmentModuleBase>> logging = null
        ) : base(moduleSupport)
        {
            this.logging = logging;
            this.viewController = viewController;
        }

        protected void Register<T>(EntertainmentCategory entertainmentCategoryType)
            where T : class, IView, new()
        {
            var key = entertainmentCategoryType.ToString();

            // For category X the view is named XEntertainmentView and is placed in
            // ModalDialogRegion.
            RegisterViewFactory<T, EntertainmentViewModel>(
                key + ViewSuffix,
                "ModalDialogRegion",
                viewModel =>
                {
                    // Each creation consumes the stored entry, so a view model created without a
                    // preceding Show or ShowAsync for its key throws.
                    if(!shouldCloseMap.TryGetValue(key, out var shouldClose))
                        throw new InvalidOperationException($"Unexpected situation - IShouldClose cannot be retrieved from corresponding Show/ShowAsync call. key='{key}'");

                    shouldCloseMap.Remove(key);
                    viewModel.EntertainmentKey = key;
                    viewModel.ShouldClose = shouldClose;
                });

            RegisterCommand(GetOpenEntertainmentCommand(entertainmentCategoryType));
        }

        private IPhoenixCommand GetOpenEntertainmentCommand(EntertainmentCategory key)
        {
            // The command id is Open + category + Entertainment, e.g.
            // OpenDisconnectingEntertainment; its parameter is the IShouldClose passed on to Show.
            var command =
                new UICommand<IShouldClose>(
                    shouldClose => OpenEntertainmentCommandExecute(key, shouldClose))
                {
                    Id = CommandPrefix + key + CommandSuffix,
                };

            return command;
        }

        private void OpenEntertainmentCommandExecute(EntertainmentCategory key, IShouldClose shouldClose)
        {
            Show(key, shouldClose);
        }

        public Task ShowAsync(EntertainmentCategory entertainmentCategory, IShouldClose shouldClose)
        {
            if (EvaluateShouldClose(entertainmentCategory, shouldClose))
                return Task.CompletedTask;

            // EvaluateShouldClose has already stored the entry, so the view can be activated
            // directly.
            return viewController.Value.ActivateViewAsync(ToKey(entertainmentCategory) + ViewSuffix);
        }

        public void Show(EntertainmentCategory entertainmentCategory, IShouldClose shouldClose)
        {
            if (EvaluateShouldClose(entertainmentCategory, shouldClose))
            {
                this.Log().Info($"No need to show EntertainmentView({entertainmentCategory}) as ShouldClose==true");
                return;
            }

            var key = ToKey(entertainmentCategory);
            // Stores the same object EvaluateShouldClose stored; the callback registered in
            // Register expects the entry to be there when the view model is built.
            shouldCloseMap[key] = shouldClose;
            viewController.Value.ActivateView(key + ViewSuffix);
        }

        private bool EvaluateShouldClose(EntertainmentCategory entertainmentCategory, IShouldClose shouldClose)
        {
            // Only Disconnecting is evaluated up front; for other categories this method never
            // returns true.
            if (entertainmentCategory == EntertainmentCategory.Disconnecting)
            {
                shouldClose.Evaluate();

                if (shouldClose.ShouldClose)
                {
                    this.Log().Info($"No need to show EntertainmentView({entertainmentCategory}) as ShouldClose==true");
                    return true;
                }
            }

            var key = ToKey(entertainmentCategory);

            // An existing entry means an earlier show for this category never reached its view
            // model; it is overwritten after a warning.
            if (shouldCloseMap.ContainsKey(key))
                this.Log().Warn($"AssumptionBroken -- Unexpected situation - IShouldClose already hold in Dictionary. key='{key}'");

            shouldCloseMap[key] = shouldClose;

            return false;
        }

        private string ToKey(EntertainmentCategory category)
        {
            return category.ToString();
        }
    }
}
