/*
 * Holds a five-part key (style, brand, customer, market, locale) that names one variant of a UI
 * resource. It is built either from named arguments or by consuming a tokenized list in a fixed
 * order: an optional library tag, then optional brand, customer and market tag-value pairs, then a
 * lone locale. Equality, hashing and both operators compare all five parts ignoring letter case,
 * so the key can index dictionaries. Predicates report whether the key is empty, style only, or
 * style plus brand.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    public sealed class UiResourceQualifier : IEquatable<UiResourceQualifier>
    {
        public string Style { get; private set; }
        public string Brand { get; private set; }
        public string Customer { get; private set; }
        public string Market { get; private set; }
        public string Locale { get; private set; }


        public UiResourceQualifier(string style = null, string brand = null, string customer = null, string market = null, string locale = null)
        {
            Style = style;
            Locale = locale;
            Brand = brand;
            Customer = customer;
            Market = market;
        }

        /// <summary>
        /// Consumes the caller's list in place, so afterwards it holds only what was not parsed. A
        /// list with fewer than two entries leaves every part null. For example, a style library
        /// tag, "Dark", a brand tag, "X", "en" yields Style "Dark", Brand "X" and Locale "en".
        /// </summary>
        public UiResourceQualifier(IList<string> parts)
        {
            if (parts.Count < 2)
            {
                return;
            }
            if (UiAppearanceManagerBase.IsStringLibraryTag(parts[0]))
            {
                // A string library tag is dropped on its own with no value after it, so Style
                // stays null.
                parts.RemoveAt(0);
            }
            else if (UiAppearanceManagerBase.IsStyleLibraryTag(parts[0]))
            {
                parts.RemoveAt(0);
                // A style tag with no value, or one followed directly by another tag, returns with
                // every part still null.
                if (parts.Count == 0 || UiAppearanceManagerBase.IsTag(parts[0]))
                {
                    return;
                }
                Style = parts[0];
                parts.RemoveAt(0);
            }

            if (parts.Count == 0)
            {
                return;
            }
            if (UiAppearanceManagerBase.IsBrandTag(parts[0]))
            {
                parts.RemoveAt(0);
                if (parts.Count == 0 || UiAppearanceManagerBase.IsTag(parts[0]))
                {
                    // A brand tag without a value discards the Style already read, leaving an
                    // empty qualifier.
                    Clear();
                    return;
                }
                Brand = parts[0];
                parts.RemoveAt(0);
            }

            if (parts.Count == 0)
            {
                return;
            }
            if (UiAppearanceManagerBase.IsCustomerTag(parts[0]))
            {
                parts.RemoveAt(0);
                if (parts.Count == 0 || UiAppearanceManagerBase.IsTag(parts[0]))
                {
                    Clear();
                    return;
                }
                Customer = parts[0];
                parts.RemoveAt(0);
            }

            if (parts.Count == 0)
            {
                return;
            }
            if (UiAppearanceManagerBase.IsMarketTag(parts[0]))
            {
                parts.RemoveAt(0);
                if (parts.Count == 0 || UiAppearanceManagerBase.IsTag(parts[0]))
                {
                    Clear();
                    return;
                }
                Market = parts[0];
                parts.RemoveAt(0);
            }

            if (parts.Count == 0)
            {
                return;
            }
            // The locale is taken only when exactly one token remains. Two or more leftovers leave
            // Locale null but keep the parts read before.
            Locale = parts.Count == 1 ? parts[0] : null;
        }

        public bool IsEmpty()
        {
            return Style is null && Brand is null && Customer is null && Market is null && Locale is null;
        }

        /// <summary>
        /// True only when Style is the sole part set.
        /// </summary>
        public bool IsBaseStyle()
        {
            return Style != null && Brand is null && Customer is null && Market is null && Locale is null;
        }

        /// <summary>
        /// True only when Style and Brand are both set and nothing else is.
        /// </summary>
        public bool IsBrandStyle()
        {
            return Style != null && Brand != null && Customer is null && Market is null && Locale is null;
        }


        #region Framework

        public bool Equals(UiResourceQualifier other)
        {
            // The cast to object stops this null test from calling the overloaded == operator,
            // which would call back into Equals.
            if ((object)other == null)
            {
                return false;
            }
            return string.Equals(Style, other.Style, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Brand, other.Brand, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Customer, other.Customer, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Market, other.Market, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Locale, other.Locale, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type, not just a compatible one.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((UiResourceQualifier)obj);
        }

        public override int GetHashCode()
        {
            // Overflow while multiplying by 397 wraps instead of throwing.
            unchecked
            {
                // Upper-casing each part before hashing makes values that differ only in letter
                // case hash alike, in step with the case-insensitive Equals.
                var hashCode = (Style?.ToUpperInvariant().GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Brand?.ToUpperInvariant().GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Customer?.ToUpperInvariant().GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Market?.ToUpperInvariant().GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Locale?.ToUpperInvariant().GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public static bool operator ==(UiResourceQualifier left, UiResourceQualifier right)
        {
            // The static object.Equals returns true for two nulls and false for one null.
            // Otherwise it calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator !=(UiResourceQualifier left, UiResourceQualifier right)
        {
            return !Equals(left, right);
        }

        #endregion

        /// <summary>
        /// Lets the list constructor throw away parts already parsed when a later tag has no value.
        /// </summary>
        private void Clear()
        {
            Style = null;
            Locale = null;
            Brand = null;
            Customer = null;
            Market = null;
        }



    }
}
