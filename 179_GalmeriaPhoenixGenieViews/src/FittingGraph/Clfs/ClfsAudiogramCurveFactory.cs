using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.Clfs
{
    /// <summary>
    /// Based class for creating audiogram like clfs curves
    /// </summary>
    public abstract class ClfsAudiogramCurveFactory : ClfsCurveFactory
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ClfsAudiogramCurveFactory"/> class.
        /// </summary>
        /// <param name="locale">The locale.</param>
        protected ClfsAudiogramCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }

        /// <summary>
        /// Audiogram-like curves are shown regardless of input level.
        /// </summary>
        protected override bool CanAddCurve(double inputLevel)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether a Markers are displayed.
        /// </summary>
        /// <value>True if markers are displayed otherwise false.</value>
        protected override bool DisplayMarkers { get; } = true;

        /// <summary>
        /// Left false: audiogram curves do not depend on input level.
        /// </summary>
        protected override bool InputLevelDependant { get; }
    }
}
