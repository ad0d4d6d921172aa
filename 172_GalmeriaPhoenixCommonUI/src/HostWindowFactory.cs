/*
 * Resolves a host window by name from the service locator, exported as a singleton
 * IHostWindowFactory. A blank name is rejected up front. A failed lookup is logged with the
 * requested name and then passed on to the caller.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [ExportAttribute(typeof(IHostWindowFactory), IsSingleton = true)]
    internal class HostWindowFactory : IHostWindowFactory
    {
        public IPhoenixWindow CreateHostByName(string hostViewName)
        {
            if (string.IsNullOrWhiteSpace(hostViewName))
            {
                throw new ArgumentNullException(
                    nameof(hostViewName),
                    $"Host view name must be specified it cannot be null or whitespace.");
            }

            try
            {
                // The name selects which named IPhoenixWindow registration is resolved.
                return ServiceLocator.Current.GetInstance<IPhoenixWindow>(hostViewName);
            }
            catch (Exception e)
            {
                this.Logger().Error(
                    $"There is no window view of type {nameof(IPhoenixWindow)}, registered under name:'{hostViewName}'",
                    e);
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }
    }
}
