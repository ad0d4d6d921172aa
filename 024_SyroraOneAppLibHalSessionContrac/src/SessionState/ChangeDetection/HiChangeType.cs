/*
 * Kinds of instrument change, numbered 0 to 4 in declared order.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;

public enum HiChangeType
{
    None,
    Unpaired,
    NewPairing,
    NewFitting,
    Connection = 4
}
