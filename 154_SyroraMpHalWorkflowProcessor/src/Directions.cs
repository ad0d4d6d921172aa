/*
 * Bit flags for direction; In | Out combine to 3.
 */
using System;

namespace Syrora.MpHal.WorkflowProcessor;

[Flags]
public enum Directions
{
    None = 0,
    In = 1 << 0,
    Out = 1 << 1,
}
