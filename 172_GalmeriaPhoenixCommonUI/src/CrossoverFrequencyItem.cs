namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A crossover frequency marker of a fitting grid (<see cref="FittingGridOverlayExtensions"/>): the frequency and
    /// whether it is shown.
    /// </summary>
    public class CrossoverFrequencyItem
    {
        public int Value { get; set; }

        public bool IsVisible { get; set; }
    }
}
