/*
 * Generic helpers for an enum type T that check whether a value is a named member and read the
 * DescriptionAttribute text on that member. The static constructor rejects a non-enum T on first
 * use of EnumUtil<T>, so the other members can assume T is an enum; Description(object) casts and
 * forwards to the typed overload.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Galmeria.Cosmos
{
   public static class EnumUtil<T>
   {
       static EnumUtil()
       {
       // This runs once per closed generic type, and callers see the throw as a
       // TypeInitializationException on first access.
       if (!typeof(T).IsEnum)
           throw new Exception(typeof(T).FullName + " is not an enum type.");
       }

       public static bool IsDefined(T enumValue)
       {
       return Enum.IsDefined(typeof(T), enumValue);
       }

       public static bool IsDefined(object enumValue)
       {
       return Enum.IsDefined(typeof(T), enumValue);
       }

       public static string Description(T value)
       {
           // If we haven't got a valid enum, don't try to ask for description
           if (!IsDefined(value))
           {
               return string.Empty;
           }

           // The field is found by the member's name, which exists because IsDefined passed above.
           FieldInfo fi = value.GetType().GetField(value.ToString());
           if (fi != null)
           {
               DescriptionAttribute[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
               // Only the first attribute is read; a member without one falls through to an empty
               // string.
               if (attributes != null && attributes.Length > 0) return attributes[0].Description;
           }
           return String.Empty;
       }

       public static string Description(object value)
       {
           // The cast throws when value is null or cannot unbox to T.
           return EnumUtil<T>.Description((T)value);
       }
   }
}
