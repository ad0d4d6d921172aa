/*
 * Base for wrappers around a lazily resolved service: Service resolves the Lazy on first access,
 * and Type reports TService without resolving it.
 */
using System;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    internal abstract class CachedServiceBase<TService> where TService : class
    {
        private Lazy<TService> service;

        protected CachedServiceBase(Lazy<TService> service) {
            this.service = service;
        }

        public Type Type { get { return typeof(TService); } }

        protected TService Service { get { return service.Value; } }
    }
}
