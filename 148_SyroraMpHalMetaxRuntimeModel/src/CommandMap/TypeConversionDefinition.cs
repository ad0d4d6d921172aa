/*
 * Pairs a CLR type with an optional converter from value text.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class TypeConversionDefinition
    {
        public Type Type;

        public Func<string, object> Converter;
    }

}
