/*
 * Memory block keyed by Locator, built by passing all arguments to the base.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.Physical;

public sealed class PhysicalMemoryBlock : MemoryBlock<Locator>
{
    public PhysicalMemoryBlock(Locator locator,
        int address, int length, int width) : base(locator, address, length, width)
    {
    }
}
