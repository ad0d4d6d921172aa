/*
 * Maps the type of a request payload to the name of the custom-command method used to send it.
 * RemTargetParameters is the only registered type.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    internal static class CustomCommandDataTypeToMethodNameConverter
    {
        private static readonly Dictionary<Type, string> MethodNameDictionary = new Dictionary<Type, string>()
        {
            {typeof(RemTargetParameters), "GetTarget"},
        };

        public static string GetMethodName(Type type)
        {
            // An unregistered type throws ArgumentException rather than returning null, so adding
            // a new payload type needs a matching dictionary entry.
            if (!MethodNameDictionary.ContainsKey(type))
            {
                throw new ArgumentException("The type not found in the dictionary", nameof(type));
            }

            return MethodNameDictionary[type];
        }
    }
}
