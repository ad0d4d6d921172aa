using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    /// <summary>
    ///     Class that holds all the names associated with a fitting graph.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "TBC")]
    public class GraphName
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="GraphName" /> class.
        /// </summary>
        /// <param name="graphId">The graph identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="programSlot">The program slot.</param>
        public GraphName(string graphId, StrictSide side, ProgramSlot programSlot = ProgramSlot.Frontal)
        {
            // The frontal slot keeps the bare graph id. Any other slot is appended, so each
            // program gets distinct view and command names.
            if (programSlot != ProgramSlot.Frontal)
            {
                // The invariant culture keeps the generated name from depending on the user's
                // locale.
                graphId = string.Format(CultureInfo.InvariantCulture, "{0}{1}", graphId, programSlot);
            }

            this.Id = graphId;
            // With graphId "Gain", side Left and a non-frontal slot P2, View becomes
            // "GainP2LeftView" and HeaderView becomes "GainP2HeaderLeftView".
            this.View = $"{graphId}{side}View";
            this.HeaderView = $"{graphId}Header{side}View";

            // This must run after View and Id are set, because the floating names are derived from
            // them.
            this.SetupFloatingGraph(side);
        }

        /// <summary>
        ///     Sets up the floating graph.
        /// </summary>
        /// <param name="side">The ear side.</param>
        protected void SetupFloatingGraph(StrictSide side)
        {
            // The command ids wrap the full view name, for example "ShowGainLeftView" and
            // "CloseGainLeftView".
            this.OpenFloatingGraphCommandId = "Show" + this.View;
            this.CloseFloatingGraphCommandId = "Close" + this.View;

            // The host view places the side after Id rather than reusing View, for example
            // "FloatingGainLeftHostView".
            this.FloatingGraphHostView = $"Floating{Id}{side}HostView";
            this.FloatingGraphView = "Floating" + this.View;
        }

        /// <summary>
        /// Lets subclasses assign the names themselves without the derivation in the public
        /// constructor.
        /// </summary>
        protected GraphName()
        {
        }

        /// <summary>
        ///     Gets the graph identifier.
        /// </summary>
        /// <value>
        ///     The graph identifier.
        /// </value>
        public string Id { get; protected set; }

        /// <summary>
        ///     Gets the graph view name.
        /// </summary>
        /// <value>
        ///     The graph view name.
        /// </value>
        public string View { get; protected set; }

        /// <summary>
        ///     Gets the graph header name.
        /// </summary>
        /// <value>
        ///     The graph header name.
        /// </value>
        public string HeaderView { get; protected set; }

        /// <summary>
        ///     Gets the open floating graph command.
        /// </summary>
        /// <value>
        ///     The open floating graph command.
        /// </value>
        public string OpenFloatingGraphCommandId { get; protected set; }

        /// <summary>
        ///     Gets the close floating graph command.
        /// </summary>
        /// <value>
        ///     The close floating graph command.
        /// </value>
        public string CloseFloatingGraphCommandId { get; protected set; }

        /// <summary>
        ///     Gets the floating graph host.
        /// </summary>
        /// <value>
        ///     The floating graph host.
        /// </value>
        public string FloatingGraphHostView { get; protected set; }

        /// <summary>
        ///     Gets the name of the floating graph user control.
        /// </summary>
        /// <value>
        ///     The name of the floating graph user control.
        /// </value>
        public string FloatingGraphView { get; protected set; }
    }
}
