/*
 * Tinnitus modulation choices, with Off as the default value zero.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Enums;

public enum TinnitusModulationType
{
    Off,
    Tranquil,
    Mild,
    Spirited,
    Bustling,
    Ocean,
}
