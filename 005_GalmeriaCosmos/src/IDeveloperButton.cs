/*
 * Counts the buttons, then reads or sets each one by its uint Id.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IDeveloperButton
    {
        bool ButtonCount(out uint Count);
        bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor);
        bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status);
    }
}
