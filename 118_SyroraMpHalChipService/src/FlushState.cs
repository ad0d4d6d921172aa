/*
 * Lists flush stages, from None through Pending and Started to Completed or Failed.
 */
namespace Syrora.MpHal.ChipService;

public enum FlushState
{
    None = 0,
    Pending = 1,
    Started = 2,
    Completed = 3,
    Failed = 4
}
