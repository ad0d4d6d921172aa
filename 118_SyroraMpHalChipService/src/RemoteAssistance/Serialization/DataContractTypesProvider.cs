/*
 * Collects every type reachable from a root type through generic arguments, array elements,
 * [DataContract] base types, [DataMember] properties and [KnownType] attributes. The result is
 * exposed as DiscoveredTypes once the constructor returns. Traverse is recursive and uses the set
 * itself as the visited marker, so repeated and cyclic references stop at the first duplicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization
{
    internal class DataContractTypesProvider
    {
        private readonly HashSet<Type> dataContractTypes;

        public HashSet<Type> DiscoveredTypes => dataContractTypes;

        public DataContractTypesProvider(Type rootType)
        {
            dataContractTypes = new HashSet<Type>();
            Traverse(rootType);
        }

        private void Traverse(Type type)
        {
            // HashSet.Add returns false for a type already collected, which ends recursion on
            // self-referencing models.
            if (!dataContractTypes.Add(type))
                return;

            var typeInfo = type.GetTypeInfo();
            TraverseGenericTypeArguments(typeInfo);
            TraverseArrayElementType(typeInfo);
            TraverseBaseType(typeInfo);
            TraverseDataMemberProperties(typeInfo);
            TraverseKnownTypes(typeInfo);
            // Runs after the generic arguments were traversed, so for IEnumerable<Bar> the set
            // receives Bar and then Bar[]. The array type is added but not traversed further.
            AddArrayTypeForIEnumerable(typeInfo);
        }

        private void AddArrayTypeForIEnumerable(TypeInfo typeInfo)
        {
            // Matches only the closed IEnumerable<X> interface type itself, not classes such as
            // List<X> that implement it.
            if(typeInfo.IsGenericType && typeInfo.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                var typeArgument = typeInfo.GenericTypeArguments.Single();
                dataContractTypes.Add(typeArgument.MakeArrayType());
            }
        }

        private void TraverseGenericTypeArguments(TypeInfo typeInfo)
        {
            foreach (var type in typeInfo.GenericTypeArguments)
            {
                Traverse(type);
            }
        }

        private void TraverseArrayElementType(TypeInfo typeInfo)
        {
            if (typeInfo.IsArray)
            {
                Traverse(typeInfo.GetElementType());
            }
        }

        private void TraverseBaseType(TypeInfo typeInfo)
        {
            var baseType = typeInfo.BaseType;
            // Base types without [DataContract], and System.Object, are skipped, so their declared
            // properties are not collected.
            if (baseType != null && baseType != typeof(object) && HasDataContractAttribute(baseType))
            {
                Traverse(baseType);
            }
        }

        private void TraverseKnownTypes(TypeInfo typeInfo)
        {
            var knownTypes = typeInfo
                .GetCustomAttributes<KnownTypeAttribute>()
                .Select(x => x.Type)
                .Where(t => t != null);

            foreach (var type in knownTypes)
            {
                Traverse(type);
            }
        }

        private void TraverseDataMemberProperties(TypeInfo typeInfo)
        {
            var dataMemberProperties = typeInfo
                .DeclaredProperties
                .Where(p => p.GetCustomAttribute<DataMemberAttribute>() != null);

            foreach (var property in dataMemberProperties)
            {
                Traverse(property.PropertyType);
            }
        }

        private static bool HasDataContractAttribute(Type type)
        {
            return type.GetTypeInfo().GetCustomAttribute<DataContractAttribute>() != null;
        }
    }
}
