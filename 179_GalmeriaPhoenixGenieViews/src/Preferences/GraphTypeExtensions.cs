/*
 * Reports whether a graph type is one of the three audiogram-style graphs (SPLogram,
 * AudiologicalView or FLogram), returning false for any other value.
 */
namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class GraphTypeExtensions
    {
        public static bool IsAudiogramGraph(this GraphType graphType)
        {
            switch (graphType)
            {
                case GraphType.SPLogram:
                case GraphType.AudiologicalView:
                case GraphType.FLogram:
                    return true;
                default:
                    return false;
            }
        }
    }
}
