namespace Galmeria.Phoenix
{
    public static class DictionaryPropertyExtensions
    {
        /// <summary>
        /// Reads an end-user setting from the global scope of the settings dictionary: a one-key path
        /// names a setting whose value is its "value" entry, a longer path walks the nested settings
        /// down to its last key.
        /// </summary>
        public static bool TryGetGlobalPropertyValue(this DictionaryProperty dictionary, string[] keys, out PropertyBase value)
        {
            value = null;
            if (dictionary == null || keys == null || keys.Length == 0 || !dictionary.TryGetValue<DictionaryProperty>("global", out var current))
            {
                return false;
            }

            var path = keys.Length == 1 ? new[] { keys[0], "value" } : keys;
            for (int index = 0; index < path.Length - 1; index++)
            {
                if (!current.TryGetValue<DictionaryProperty>(path[index], out var next))
                {
                    return false;
                }

                current = next;
            }

            return current.TryGetValue(path[^1], out value) && value != null;
        }
    }
}
