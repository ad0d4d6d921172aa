/*
 * Identifies a preference by its parts and joins them into a dotted string. Equality and hashing
 * are computed from all four parts, so a path can serve as a dictionary key, as long as its parts
 * are not changed while it is stored.
 */
namespace Galmeria.Phoenix.CommonUI.Preferences
{
    /// <summary>
    /// Identifies a preference value by category, context, element and optional instance.
    /// </summary>
    public class PreferencePath
    {
        public string Category { get; set; }

        public string Element { get; set; }

        public string Instance { get; set; }

        /// <summary>
        /// Context starts out as "Standard", so a path built without one still has three parts.
        /// </summary>
        public string Context { get; set; } = "Standard";

        /// <summary>
        /// Gets the dotted full path of the preference.
        /// </summary>
        public string FullPath
        {
            get
            {
                // An Instance that is null or whitespace is left out. For example, Category "A"
                // and Element "B" give "A.Standard.B".
                if (!string.IsNullOrWhiteSpace(Instance))
                {
                    return Category + "." + Context + "." + Element + "." + Instance;
                }

                return Category + "." + Context + "." + Element;
            }
        }

        public override string ToString()
        {
            return FullPath;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a PreferencePath becomes null here and compares unequal.
            var path = obj as PreferencePath;
            return Equals(path);
        }

        public override int GetHashCode()
        {
            // The hash is a weighted sum in which null parts add nothing. Category and Context
            // share the weight 3, so swapping them gives the same hash, and the field comparison
            // in Equals is what tells such paths apart.
            int hash = 0;
            if (Category != null)
            {
                hash += 3 * Category.GetHashCode();
            }

            if (Context != null)
            {
                hash += 3 * Context.GetHashCode();
            }

            if (Element != null)
            {
                hash += 2 * Element.GetHashCode();
            }

            if (Instance != null)
            {
                hash += Instance.GetHashCode();
            }

            return hash;
        }

        public bool Equals(PreferencePath path)
        {
            // Unequal hashes are a quick reject. Strings are then compared ordinally, so a null
            // Instance and an empty Instance give the same FullPath but are unequal.
            if (path == null || GetHashCode() != path.GetHashCode())
            {
                return false;
            }

            return Category == path.Category && Context == path.Context && Element == path.Element && Instance == path.Instance;
        }
    }
}
