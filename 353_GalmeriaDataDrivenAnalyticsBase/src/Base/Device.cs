namespace Galmeria.DataDriven.Analytics.Base
{
    public enum Side
    {
        Left,
        Right
    }

    /// <summary>The device an event is about.</summary>
    public class Device
    {
        public virtual string Type { get; set; }

        public Side? Side { get; set; }
    }

    /// <summary>A hearing instrument.</summary>
    public class HIDevice : Device
    {
        public override string Type => "HI";
    }
}
