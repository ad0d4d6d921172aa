using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    /// <summary>
    ///     Class that holds all the names associated with a fitting graph selector.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "TBC")]
    public class GraphSelectorName
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GraphSelectorName" /> class.
        /// </summary>
        /// <param name="configurationId">The configuration identifier.</param>
        public GraphSelectorName(string configurationId)
        {
            // The other names all derive from the configuration id. For "AutoFit" they become Id
            // "AutoFitGraphSelector" and View "AutoFitGraphSelectorView".
            this.ConfigurationId = configurationId;
            this.Id = this.ConfigurationId + "GraphSelector";
            this.View = this.Id + "View";
        }

        /// <summary>
        ///     Gets the graph selector identifier.
        /// </summary>
        /// <value>
        ///     The graph selector identifier.
        /// </value>
        public string Id { get; protected set; }

        /// <summary>
        ///     Gets the name of the graph selector view.
        /// </summary>
        /// <value>
        ///     The name of the graph selector view.
        /// </value>
        public string View { get; protected set; }

        /// <summary>
        ///     Gets the configuration identifier.
        /// </summary>
        /// <value>
        ///     The configuration identifier.
        /// </value>
        public string ConfigurationId { get; }
    }
}
