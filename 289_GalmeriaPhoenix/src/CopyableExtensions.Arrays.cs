namespace Galmeria.Phoenix
{
    public static partial class CopyableExtensions
    {
        /// <param name="values">Collection of <typeparamref name="T"/> to clone. (or null)</param>
        /// <returns>A new copy of <paramref name="values"/>; each element is deep-copied, null elements stay null.</returns>
        public static T[] CopyArray<T>(this T[] values) where T : IDeepCopy
        {
            if (values == null)
            {
                return null;
            }

            var result = new T[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                result[i] = values[i] == null ? default : (T)values[i].Copy();
            }

            return result;
        }
    }
}
