/*
 * Wraps a service lookup in a Lazy so the type is resolved on the first Value access; if no
 * current ServiceLocator exists at that moment, the Lazy yields and keeps default(T).
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class LazyServiceLocator
    {
        public static Lazy<T> GetInstance<T>()
        {
            return new Lazy<T>(DoGetInstance<T>);
        }

        private static T DoGetInstance<T>()
        {
            return ServiceLocator.Current == null
                ? default
                : ServiceLocator.Current.GetInstance<T>();
        }
    }
}
