/*
 * Addresses GPIO pins by port and pin index. PortCount and PinCount(port) give the counts, and
 * each pin's config and value are read or written separately.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IDeveloperNautilusGpio
    {
        bool ReadPinConfig(int port, int pin, out int Config, out int Status, out int Periph);
        bool ReadPinValue(int port, int pin, out int Value, out int Status);
        bool WritePinConfig(int port, int pin, int configMode);
        bool WritePinValue(int port, int pin, int value);
        String PinName(int port, int pin);
        int PortCount();
        int PinCount(int port);
    }
}
