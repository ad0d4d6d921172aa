/*
 * Resolves view models from the DryIoc resolver and refuses any type that does not implement an
 * interface named IViewModel in the Galmeria.Phoenix.CommonUI.Core namespace. The check compares
 * names and namespaces as strings rather than a type reference. It throws
 * InvalidOperationException before any resolution is attempted.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using DryIoc;
using System;
using System.Linq;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    public sealed class ViewModelResolver : IViewModelResolver
    {
        private readonly IResolver resolver;

        public ViewModelResolver(IResolver resolver)
        {
            this.resolver = resolver;
        }

        public TViewModel Resolve<TViewModel>()
        {
            if (typeof(TViewModel).GetInterfaces().SingleOrDefault(i => i.Name == "IViewModel"
                && i.Namespace == "Galmeria.Phoenix.CommonUI.Core") == null)
            {
                throw new InvalidOperationException("Unable to Resolve ViewModel type if it does not implement Galmeria.Phoenix.CommonUI.Core.IViewModel interface.");
            }

            return resolver.Resolve<TViewModel>();
        }
    }
}
