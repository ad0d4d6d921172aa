/*
 * Swaps the view shown in a host: ActivateView closes the host's current view unless it already
 * has the requested name, then builds, initializes and assigns the new one, while CloseView
 * destroys the host before clearing its view and cleaning up the old view model.
 */
using System;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Creates the views that hosts (<see cref="ControlFactory"/>) show by name, from the view factories the modules
    /// registered in the view-factory catalog, and closes them again.
    /// </summary>
    [Export(typeof(IReusablePartController), IsSingleton = true)]
    public sealed class ReusablePartController : IReusablePartController
    {
        private readonly Lazy<IViewFactoryCatalog> viewFactoryCatalog;

        [ImportingConstructor]
        public ReusablePartController(Lazy<IViewFactoryCatalog> viewFactoryCatalog)
        {
            this.viewFactoryCatalog = viewFactoryCatalog;
        }

        public void ActivateView(string viewName, IHost host, string locale)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (host.View != null)
            {
                // Asking again for the view already shown does nothing, so its view model is not
                // initialized a second time.
                if (host.View.Name == viewName)
                {
                    return;
                }

                CloseView(host);
            }

            // The catalog is resolved on first use, and the factory gets a null second argument
            // and the caller's locale.
            var view = viewFactoryCatalog.Value[viewName].Constructor(viewName, null, locale);
            view.ViewModel?.Initialize(null, locale);
            (view as PhoenixViewBase)?.Register(host);
            host.View = view;
        }

        public void CloseView(IHost host)
        {
            var view = host?.View;
            if (view == null)
            {
                return;
            }

            // The host is destroyed while it still holds the view; the view model is cleaned up
            // last, after the host has let go of it.
            host.Destroy();
            host.View = null;
            view.ViewModel?.CleanupAfterClosing();
        }
    }
}
