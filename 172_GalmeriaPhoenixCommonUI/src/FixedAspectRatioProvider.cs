using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Written from its callers (179 FittingGraphModule, FittingRangesGraphViewModel, AudiogramGraphModule): an aspect
    /// ratio provider that always gives the one ratio it was created with, whatever the axis and graph type; it never changes.
    /// </summary>
    public class FixedAspectRatioProvider : IAspectRatioProvider
    {
        private readonly GraphAspectRatio aspectRatio;

        public FixedAspectRatioProvider(GraphAspectRatio aspectRatio)
        {
            this.aspectRatio = aspectRatio;
        }

        /// <summary>
        /// Never raised: the ratio is fixed.
        /// </summary>
        public event EventHandler AspectRatioChanged
        {
            add { }
            remove { }
        }

        public string AspectRatio(AxisType horizontalAxisType, string graphTypeString)
        {
            return aspectRatio.ToString();
        }

        public void Initialize()
        {
        }

        public void Uninitialize()
        {
        }
    }
}
