/*
 * Extension methods on Type that test a type against an open generic definition such as
 * typeof(List<>): one walks the base-class chain, the other scans the type's interfaces.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public static class GenericsExtensions
    {
        public static bool IsSubclassOfRawGeneric(this Type typeToCheck, Type genericType)
        {
            // The type itself is tested before its bases; the loop ends at object, or when
            // BaseType is null, as it is for interfaces.
            while (typeToCheck != null && typeToCheck != typeof(object))
            {
                if (typeToCheck.IsGenericType && typeToCheck.GetGenericTypeDefinition() == genericType)
                {
                    return true;
                }

                typeToCheck = typeToCheck.BaseType;
            }

            return false;
        }

        public static bool ImplementsRawGenericInterface(this Type typeToCheck, Type genericInterfaceType)
        {
            // GetInterfaces also returns interfaces inherited from base types, so these count as
            // implemented.
            foreach (Type intType in typeToCheck.GetInterfaces())
            {
                if (intType.IsGenericType && intType.GetGenericTypeDefinition() == genericInterfaceType)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
