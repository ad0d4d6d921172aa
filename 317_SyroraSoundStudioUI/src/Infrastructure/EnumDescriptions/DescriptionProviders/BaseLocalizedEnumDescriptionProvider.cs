/*
 * Base class for the per-enum description providers. GetDescription first checks at runtime that T
 * is an enum, because the struct and interface constraints also accept types such as int. It then
 * passes the value to the subclass's GetDescriptionInternal.
 */
using System;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
    abstract class BaseLocalizedEnumDescriptionProvider<T> where T : struct, IFormattable, IComparable, IConvertible
    {
        protected abstract ILocalized<string> GetDescriptionInternal(T value);

        public ILocalized<string> GetDescription(T value)
        {
            if (!typeof(T).IsEnum)
                throw new InvalidOperationException("T must be an Enum type!");

            return GetDescriptionInternal(value);
        }
    }
}
