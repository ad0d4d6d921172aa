/*
 * Turns a data chunk into render points by splitting one chart unit, starting at the chunk's
 * XPosition, into equal slots and placing each data point at its slot's centre.
 */
using System.Collections.Generic;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Chart.ChartBase;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Chart.ChartBase;

public static class DataChunkExtensions
{
    public static IList<RenderPoint> GetRenderPoints(this DataChunk dataChunk)
    {
        var points = new List<RenderPoint>();
        int index = 0;
        // With 4 points each slot is 0.25 wide, so at XPosition 2 the x values are 2.125, 2.375,
        // 2.625 and 2.875; an empty Data list never enters the loop and yields no points.
        float widthInChartSize = 1f / dataChunk.Data.Count;
        foreach (ChartDataPoint dp in dataChunk.Data)
        {
            float halfPointWidth = widthInChartSize / 2;
            float xPos = dataChunk.XPosition + widthInChartSize * index + halfPointWidth;
            var point = new RenderPoint(xPos, dp);
            points.Add(point);
            index++;
        }

        return points;
    }
}
