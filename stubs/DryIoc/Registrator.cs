// Stand-in for DryIoc (not served by any registry): the registration and resolution extension methods the code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public static class Registrator
    {
        private static readonly Type[] ExcludedGeneralPurposeServiceTypes =
        {
            typeof(object), typeof(IDisposable), typeof(ValueType), typeof(IComparable), typeof(IEquatable<>),
            typeof(IComparable<>), typeof(System.Runtime.Serialization.ISerializable), typeof(ICloneable), typeof(IAsyncDisposable)
        };

        public static void Register(this IRegistrator registrator, Type serviceType, Factory factory,
            IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered, false);

        public static void Register(this IRegistrator registrator, Type serviceType, Type implementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new ReflectionFactory(implementationType, reuse, made, setup), serviceType, serviceKey, ifAlreadyRegistered, false);

        public static void Register(this IRegistrator registrator, Type serviceAndImplementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(serviceAndImplementationType, serviceAndImplementationType, reuse, made, setup, ifAlreadyRegistered, serviceKey);

        public static void Register<TService, TImplementation>(this IRegistrator registrator,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
            where TImplementation : TService =>
            registrator.Register(new ReflectionFactory(typeof(TImplementation), reuse, made, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void Register<TService>(this IRegistrator registrator,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new ReflectionFactory(typeof(TService), reuse, made, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void Register<TService>(this IRegistrator registrator, Made.TypedMade<TService> made,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new ReflectionFactory(typeof(TService), reuse, made, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void RegisterMany<TImplementation>(this IRegistrator registrator,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null,
            Func<Type, bool> serviceTypeCondition = null, bool nonPublicServiceTypes = false, object serviceKey = null) =>
            registrator.RegisterMany(typeof(TImplementation), reuse, made, setup, ifAlreadyRegistered, serviceTypeCondition, nonPublicServiceTypes, serviceKey);

        public static void RegisterMany(this IRegistrator registrator, Type implementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null,
            Func<Type, bool> serviceTypeCondition = null, bool nonPublicServiceTypes = false, object serviceKey = null)
        {
            var factory = new ReflectionFactory(implementationType, reuse, made, setup);
            foreach (var serviceType in GetImplementedServiceTypes(implementationType, nonPublicServiceTypes))
                if (serviceTypeCondition == null || serviceTypeCondition(serviceType))
                    registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered, true);
        }

        public static void RegisterMany(this IRegistrator registrator, Type[] serviceTypes, Type implementationType,
            IReuse reuse = null, Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null)
        {
            var factory = new ReflectionFactory(implementationType, reuse, made, setup);
            foreach (var serviceType in serviceTypes)
                registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered, false);
        }

        public static Type[] GetImplementedServiceTypes(Type implementationType, bool nonPublicServiceTypes = false)
        {
            var types = new List<Type> { implementationType };
            types.AddRange(implementationType.GetInterfaces());
            for (var baseType = implementationType.BaseType; baseType != null; baseType = baseType.BaseType)
                types.Add(baseType);
            return types
                .Where(t => nonPublicServiceTypes || t.IsPublic || t.IsNestedPublic || t == implementationType)
                .Where(t => !ExcludedGeneralPurposeServiceTypes.Contains(t.IsGenericType ? t.GetGenericTypeDefinition() : t))
                .Select(t => implementationType.IsGenericTypeDefinition && t.IsGenericType && !t.IsGenericTypeDefinition ? t.GetGenericTypeDefinition() : t)
                .Distinct()
                .ToArray();
        }

        /// <summary>Registers <typeparamref name="TService"/> with the same factory as <typeparamref name="TRegisteredService"/>, so both share its reuse.</summary>
        public static void RegisterMapping<TService, TRegisteredService>(this IRegistrator registrator,
            IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null, object registeredServiceKey = null) =>
            registrator.RegisterMapping(typeof(TService), typeof(TRegisteredService), ifAlreadyRegistered, serviceKey, registeredServiceKey);

        public static void RegisterMapping(this IRegistrator registrator, Type serviceType, Type registeredServiceType,
            IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null, object registeredServiceKey = null)
        {
            Factory factory = null;
            registrator.IsRegistered(registeredServiceType, registeredServiceKey, FactoryType.Service, f =>
            {
                factory ??= f;
                return true;
            });
            if (factory == null)
                throw new ContainerException($"Unable to map {serviceType}: {registeredServiceType} is not registered.");
            registrator.Register(factory, serviceType, serviceKey, ifAlreadyRegistered, false);
        }

        public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<IResolverContext, TService> factoryDelegate,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new DelegateFactory(r => factoryDelegate(r), reuse, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<TService> factoryDelegate,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new DelegateFactory(_ => factoryDelegate(), reuse, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void RegisterDelegate<TDependency, TService>(this IRegistrator registrator, Func<TDependency, TService> factoryDelegate,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new DelegateFactory(r => factoryDelegate(r.Resolve<TDependency>()), reuse, setup), typeof(TService), serviceKey, ifAlreadyRegistered, true);

        public static void RegisterDelegate(this IRegistrator registrator, Type serviceType, Func<IResolverContext, object> factoryDelegate,
            IReuse reuse = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null, object serviceKey = null) =>
            registrator.Register(new DelegateFactory(factoryDelegate, reuse, setup), serviceType, serviceKey, ifAlreadyRegistered, true);

        /// <summary>
        /// The setup argument is ignored in this stub, unlike DryIoc, which applies it to the
        /// instance registration.
        /// </summary>
        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance,
            IfAlreadyRegistered? ifAlreadyRegistered = null, Setup setup = null, object serviceKey = null) =>
            registrator.Register(new InstanceFactory(instance), typeof(TService), serviceKey, ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed, true);

        /// <summary>
        /// The setup argument is ignored here as well, unlike in DryIoc.
        /// </summary>
        public static void RegisterInstance(this IRegistrator registrator, Type serviceType, object instance,
            IfAlreadyRegistered? ifAlreadyRegistered = null, Setup setup = null, object serviceKey = null) =>
            registrator.Register(new InstanceFactory(instance), serviceType, serviceKey, ifAlreadyRegistered ?? IfAlreadyRegistered.AppendNotKeyed, false);

        /// <summary>Puts the instance in place of any earlier registration of the service.</summary>
        public static void Use<TService>(this IRegistrator registrator, TService instance) =>
            registrator.Register(new InstanceFactory(instance), typeof(TService), null, IfAlreadyRegistered.Replace, true);

        public static void Use(this IRegistrator registrator, Type serviceType, object instance) =>
            registrator.Register(new InstanceFactory(instance), serviceType, null, IfAlreadyRegistered.Replace, false);

        public static bool IsRegistered<TService>(this IRegistrator registrator, object serviceKey = null) =>
            registrator.IsRegistered(typeof(TService), serviceKey, FactoryType.Service, null);

        public static bool IsRegistered(this IRegistrator registrator, Type serviceType, object serviceKey = null) =>
            registrator.IsRegistered(serviceType, serviceKey, FactoryType.Service, null);

        public static void Unregister<TService>(this IRegistrator registrator, object serviceKey = null) =>
            registrator.Unregister(typeof(TService), serviceKey, FactoryType.Service, null);
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), null, ifUnresolved);

        public static TService Resolve<TService>(this IResolver resolver, object serviceKey, IfUnresolved ifUnresolved = IfUnresolved.Throw) =>
            (TService)resolver.Resolve(typeof(TService), serviceKey, ifUnresolved);

        public static object Resolve(this IResolver resolver, Type serviceType) =>
            resolver.Resolve(serviceType, null, IfUnresolved.Throw);

        public static IEnumerable<TService> ResolveMany<TService>(this IResolver resolver) =>
            resolver.ResolveMany(typeof(TService)).Cast<TService>();
    }
}

namespace DryIoc.ImTools
{
    /// <summary>Array helpers of DryIoc's ImTools.</summary>
    public static class ArrayTools
    {
        public static T[] Empty<T>() => Array.Empty<T>();

        /// <summary>A new array with the item in front of the source items.</summary>
        public static T[] PrependToNonEmpty<T>(this T[] source, T item)
        {
            var result = new T[source.Length + 1];
            result[0] = item;
            Array.Copy(source, 0, result, 1, source.Length);
            return result;
        }
    }
}

namespace DryIoc
{
    public static class ReflectionTools
    {
        public static bool IsAssignableTo<T>(this Type type) => type != null && typeof(T).IsAssignableFrom(type);
    }
}
