/*
 * Turns an enum value into a localized description, trying three sources in order. First it looks
 * for a LocalizedEnumDescriptionAttribute on the value's field, whose key names an EnumsResources
 * property. Next it looks for a provider class derived directly from
 * BaseLocalizedEnumDescriptionProvider for that enum type. Failing both, it returns the value's
 * name as a constant localized string. Provider types are found by scanning this assembly, and one
 * instance per enum type is cached statically. Because the provider's type argument is known only
 * at runtime, its GetDescription is called through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Keyed by enum type. A null entry records that no provider exists for that type, so later
        /// lookups skip the search.
        /// </summary>
        private static readonly Dictionary<Type, ProviderWrapper> ProvidersCache = new Dictionary<Type, ProviderWrapper>();
        private static readonly List<Type> ProviderTypes = new List<Type>(); // initialized lazily on first need of providers

        public static ILocalized<string> GetDescription(this Enum value)
        {
            if (value == null)
                return null;

            var resource = GetDescriptionFromAttribute(value);
            if (resource != null)
                return resource;

            var provider = GetDescriptionFromProvider(value);
            if (provider != null)
                return provider;

            // The last resort, used when there is neither an attribute nor a provider. It yields
            // the member name, or the number for an undefined value, and the text is not
            // localized.
            return value.ToString().ToConstantLocalized();
        }

        private static ILocalized<string> GetDescriptionFromAttribute(Enum value)
        {
            // Returns null when ToString gives no field name, as for undefined numeric values or
            // combined flags such as "A, B". The provider step then runs instead.
            var memberInfo = value.GetType().GetField(value.ToString());
            if (memberInfo == null)
                return null;

            var attributes = memberInfo.GetCustomAttributes(typeof(LocalizedEnumDescriptionAttribute), true).Cast<LocalizedEnumDescriptionAttribute>();
            var attribute = attributes.FirstOrDefault();
            if (attribute == null)
                return null;

            // The attribute key must match an EnumsResources property name exactly. An unknown
            // key, or a property that is not ILocalized<string>, yields null, and the provider
            // step is tried next.
            var property = typeof(EnumsResources).GetProperty(attribute.ResourceKey);
            return property?.GetValue(EnumsResources.Current) as ILocalized<string>;
        }

        private static ILocalized<string> GetDescriptionFromProvider(Enum value)
        {
            var enumType = value.GetType();

            if (!ProvidersCache.ContainsKey(enumType))
            {
                // The scan runs on the first cache miss. It keeps only direct subclasses of the
                // generic base, so a provider that derives from another provider is not found.
                if (!ProviderTypes.Any())
                    ProviderTypes.AddRange(typeof(EnumExtensions).Assembly.GetTypes()
                        .Where(t => t.BaseType != null && t.BaseType.IsGenericType &&
                                    t.BaseType.GetGenericTypeDefinition() == typeof(BaseLocalizedEnumDescriptionProvider<>)));

                // Takes the first provider whose single base type argument equals this enum type.
                // If two providers target the same enum, which one wins depends on the order
                // GetTypes returns.
                var providerType = ProviderTypes
                    .FirstOrDefault(t => t.BaseType != null && t.BaseType.GenericTypeArguments.Length == 1 && t.BaseType.GenericTypeArguments[0] == enumType);

                // Activator.CreateInstance needs a public parameterless constructor on the
                // provider. The instance is created once per enum type and then reused.
                ProvidersCache[enumType] = providerType != null ? new ProviderWrapper(Activator.CreateInstance(providerType)) : null;
            }

            return ProvidersCache[enumType]?.GetDescriptionForEnumValue(value);
        }

        // We can't have a typed variable holding an object of a generic type with a type argument known only at runtime,
        // so let's store the object as untyped and wrap access to its GetDescription method so as to make the method accessible at runtime.
        private class ProviderWrapper
        {
            private readonly MethodInfo providerGetDescriptionMethod;

            public ProviderWrapper(object provider)
            {
                this.Provider = provider;
                // Finds the public GetDescription inherited from the base class by name. That
                // method performs the runtime enum check before delegating to
                // GetDescriptionInternal.
                this.providerGetDescriptionMethod = provider.GetType().GetMethod("GetDescription");
                if (this.providerGetDescriptionMethod == null)
                    throw new InvalidOperationException("The name of the method has probably been changed.");
            }

            private object Provider { get; }

            public ILocalized<string> GetDescriptionForEnumValue(Enum value)
            {
                // The boxed Enum is accepted as the T argument because its runtime type is the
                // provider's enum type. A provider result that is not ILocalized<string> comes
                // back as null.
                return providerGetDescriptionMethod.Invoke(this.Provider, new object[] { value }) as ILocalized<string>;
            }
        }
    }
}
