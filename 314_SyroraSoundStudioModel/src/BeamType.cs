namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Type of the beam used when playing a scene.
    /// </summary>
    public enum BeamType
    {
        /// <summary>
        /// BeamType not set.
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Do not change the beam after playing the scene.
        /// </summary>
        Nothing,

        /// <summary>
        /// Set the beam in the direction of the listener in the picture.
        /// If there is no picture of the this scene, it defaults to <see cref="Scene"/>.
        /// </summary>
        Picture,

        /// <summary>
        /// Set the beam in the direction of the listener in the scene.
        /// </summary>
        Scene,

        /// <summary>
        /// Set the beam in the opposite direction of the listener in the scene.
        /// </summary>
        SceneReversed,

        /// <summary>
        /// The beam modes of the customer view: a cardioid beam (default), a beam towards a sound, a directional
        /// sound beam, a vibrating sensor, a sound locator, and the beam switched off or on.
        /// </summary>
        Cardioid,
        Sound,
        DirectionalSound,
        VibrateSensor,
        SoundLocator,
        Off,
        On
    }
}
