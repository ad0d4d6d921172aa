namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    /// <summary>
    /// Names of the graphs that views and the fitting-graph module address by name (the name part of <see cref="GraphName"/>).
    /// </summary>
    public static class GraphNames
    {
        /// <summary>
        /// The Verifit (CLFS) measurement graph, registered by the fitting-graph module as "ClfsGraph".
        /// </summary>
        public const string ClfsGraph = "ClfsGraph";
    }
}
