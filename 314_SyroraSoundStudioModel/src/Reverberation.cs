namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Reverb types supported by Wwise.
    /// </summary>
    public enum Reverberation
    {
        /// <summary>
        /// A Small Room.
        /// </summary>
        SmallRoom = 0,

        /// <summary>
        /// A Medium Room.
        /// </summary>
        MediumRoom,

        /// <summary>
        /// A Large Room.
        /// </summary>
        LargeRoom,

        /// <summary>
        /// A Small Chamber.
        /// </summary>
        SmallChamber,

        /// <summary>
        /// A Medium Chamber.
        /// </summary>
        MediumChamber,

        /// <summary>
        /// A Large Chamber.
        /// </summary>
        LargeChamber,

        /// <summary>
        /// A Hall.
        /// </summary>
        Hall,

        /// <summary>
        /// Open Space.
        /// </summary>
        OpenSpace,

        /// <summary>
        /// No reverberation: a scene without background.
        /// </summary>
        Nothing,

        /// <summary>
        /// The player's reverb presets, from an empty room to a very large space, and a dry (muted) wet path.
        /// </summary>
        Empty,
        VeryShort,
        Short,
        Generic,
        OkCathedral,
        GreatCathedral,
        Veryhuge,
        Dry
    }
}
