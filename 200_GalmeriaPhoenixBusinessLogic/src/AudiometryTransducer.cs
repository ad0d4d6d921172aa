/*
 * The enum's members take implicit values from 0 in declaration order, so inserting a member
 * renumbers every later one.
 */
namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The transducers audiometry is done with.
/// </summary>
public enum AudiometryTransducer
{
    AirConduction,
    BoneConductionForehead,
    BoneConductionMastoid,
    BoneSimulator,
    CrossPhones,
    DD45,
    ER2,
    FreeField90Degree,
    HDA200,
    HandheldLive,
    Headphone,
    /// <summary>
    /// Headphone and Headphones are distinct members with distinct values.
    /// </summary>
    Headphones,
    Insert,
    InsertWithCalibratedPersonalFit,
    InsertWithCalibratedProbeTube,
    InsertWithCalibratedReTest,
    None,
    OnHeadMouthSimulatorCO11,
    OpenEarSpeaker,
    Other,
    Tdh39,
}
