/*
 * Translates a HIID property between an enumeration name and the integer held in one chip
 * register. ToChip looks the name up in Enumerations and returns a one-entry register dictionary.
 * FromChip converts the register value to int and finds the name mapped to it. Both rethrow a
 * failed lookup with the value and LinkValue in the message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions
{
    internal class EnumerationHiidMappingDefinition : HiidMappingDefinition
    {
        public Dictionary<string, int> Enumerations { get; set; }

        public override IReadOnlyDictionary<string, object> ToChip(object value, ICrossBarProvider crossBarProvider)
        {
            var stringValue = value as string;
            try
            {
                return new Dictionary<string, object>
                {
                    { RegisterName, Enumerations[stringValue] }
                };
            }
            catch (KeyNotFoundException e)
            {
                throw new KeyNotFoundException(String.Format(CultureInfo.InvariantCulture, "{0} is not a valid enumeration for hiid property called {1}!", value, LinkValue), e);
            }
        }

        public override object FromChip(IReadOnlyDictionary<string, object> registers, Func<object, object> converter, ICrossBarProvider crossBarProvider)
        {
            var register = (int)converter(registers[RegisterName]);
            try
            {
                // Single throws when no name maps to the register value and also when two names
                // share it, so values in Enumerations must be unique.
                var enumeration = Enumerations.Single(enumeration => enumeration.Value == register);
                return enumeration.Key;
            }
            catch (InvalidOperationException e)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "{0} is not a valid enumeration for hiid property called {1}!", register, LinkValue), e);
            }
        }
    }
}
