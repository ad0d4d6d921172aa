namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A movement that takes the sound round the listener at its distance.
    /// </summary>
    public interface ICircleMovement : IMovement
    {
    }
}
