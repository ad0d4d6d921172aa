/*
 * Program slots, where P1 to P8 equal 1 to 8 and ActualSlot is 0.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    public enum ProgramSlotDTOv1
    {
        ActualSlot = 0,
        P1 = 1,
        P2 = 2,
        P3 = 3,
        P4 = 4,
        P5 = 5,
        P6 = 6,
        P7 = 7,
        P8 = 8,
    }
}
