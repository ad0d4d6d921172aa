/*
 * Gives an aspect ratio string for an axis type and graph type, with a change event and an
 * Initialize/Uninitialize pair.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IAspectRatioProvider
    {
        string AspectRatio(AxisType horizontalAxisType, string graphTypeString);

        event EventHandler AspectRatioChanged;

        void Initialize();

        void Uninitialize();
    }
}
