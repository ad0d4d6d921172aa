namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A label under the probe distance indicator: the resource key of its text and the value (distance) it
    /// marks on the track.
    /// </summary>
    public class DistanceLabel
    {
        public string TextKey { get; set; }

        public double Position { get; set; }
    }
}
