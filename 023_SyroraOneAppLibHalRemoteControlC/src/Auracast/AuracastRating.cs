/*
 * Age rating categories that a stream's parental rating maps onto.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public enum AuracastRating
{
    NoRating = 0,
    AnyAge = 1,
    FromAge = 2
}
