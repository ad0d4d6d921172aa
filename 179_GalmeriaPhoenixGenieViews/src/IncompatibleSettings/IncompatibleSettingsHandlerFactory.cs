/*
 * Chooses, for a requested incompatibility mode, the matching handler from all imported handlers.
 * A lookup scans the handlers in array order and returns the first one whose Mode equals the
 * request.
 */
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using System;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    [Export(typeof(IIncompatibleSettingsHandlerFactory), IsSingleton = false)]
    public class IncompatibleSettingsHandlerFactory : IIncompatibleSettingsHandlerFactory
    {
        private readonly IIncompatibleSettingsHandler[] handlers;

        [ImportingConstructor]
        public IncompatibleSettingsHandlerFactory(IIncompatibleSettingsHandler[] handlers)
        {
            this.handlers = handlers;
        }

        public IIncompatibleSettingsHandler Create(Incompatibility mode)
        {
            // If several handlers share a mode, the first one in array order wins.
            var retVal = handlers.FirstOrDefault(c => c.Mode == mode);
            // An unknown mode throws NotSupportedException instead of returning null, so callers
            // need no null check.
            if (retVal == null)
                throw new NotSupportedException("Specified mode is not supported");

            return retVal;
        }       
    }
}
