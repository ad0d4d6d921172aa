/*
 * A controller exposes its LEDs as an array, and each LED is named and enabled or disabled.
 */
namespace Galmeria.Cosmos
{
    public interface ILedControl
    {
        string Name { get; }
        void Enable(bool enable);
    }

    public interface ILedController
    {
        ILedControl[] Leds { get; }
    }
}
