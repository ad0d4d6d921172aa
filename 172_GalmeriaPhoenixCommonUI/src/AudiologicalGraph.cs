namespace Galmeria.Phoenix.CommonUI
{
    using OxyPlot;
    using System.Collections.ObjectModel;
    using System.Windows;
    /// <summary>
    /// Audiological Graph.
    /// </summary>
    public class AudiologicalGraph : PhoenixGraphBase
    {
        /// <summary>
        /// These are shared, read-only sets of blank labels, for axes that need a fixed number of
        /// label slots with no visible text. Each property returns the same instance on every call.
        /// </summary>
        private static readonly ReadOnlyCollection<string> emptyLabels2 = new ReadOnlyCollection<string>(new[] { "", "" });
        private static readonly ReadOnlyCollection<string> emptyLabels3 = new ReadOnlyCollection<string>(new[] { "", "", "" });
        private static readonly ReadOnlyCollection<string> emptyLabels4 = new ReadOnlyCollection<string>(new[] { "", "", "", "" });
        /// <summary>
        /// Five entries, matching the EmptyLabels5 property.
        /// </summary>
        private static readonly ReadOnlyCollection<string> emptyLabels5 = new ReadOnlyCollection<string>(new[] { "", "", "", "" , "" });

        /// <summary>
        /// Gets an collection of empty labels that consist of two strings.
        /// </summary>
        public static ReadOnlyCollection<string> EmptyLabels2
        {
            get { return emptyLabels2; }
        }

        /// <summary>
        /// Gets an collection of empty labels that consist of three strings.
        /// </summary>
        public static ReadOnlyCollection<string> EmptyLabels3
        {
            get { return emptyLabels3; }
        }

        /// <summary>
        /// Gets an collection of empty labels that consist of four strings.
        /// </summary>
        public static ReadOnlyCollection<string> EmptyLabels4
        {
            get { return emptyLabels4; }
        }

        /// <summary>
        /// Gets an collection of empty labels that consist of five strings.
        /// </summary>
        public static ReadOnlyCollection<string> EmptyLabels5
        {
            get { return emptyLabels5; }
        }
    }
}
