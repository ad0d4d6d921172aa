namespace Galmeria.Phoenix
{
    public static partial class SideableExtensions
    {
        /// <summary>
        /// Takes both sides' values of <paramref name="source"/> into <paramref name="target"/>; a null source clears both sides.
        /// </summary>
        public static void AssignAll<T>(this Sideable<T> target, Sideable<T> source)
        {
            target.Left = source != null ? source.Left : default;
            target.Right = source != null ? source.Right : default;
        }
    }
}
