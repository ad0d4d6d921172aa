/*
 * Pairs one side's prescription result with the side it belongs to.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

public class SideHIProdRegs
{
    public HIProdRegs HIProdRegs { get; set; }

    public StrictSide Side { get; set; }
}
