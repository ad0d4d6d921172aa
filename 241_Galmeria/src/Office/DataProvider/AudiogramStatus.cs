/*
 * Status values for audiogram points; NonMeasured shares the value of NotMeasurable, and each
 * masked member equals 256 plus its unmasked counterpart, e.g. MaskedNoResponse is 259.
 */
namespace Galmeria.Office.DataProvider
{
    public enum AudiogramStatus
    {
        StatusUndefined = short.MinValue + 1,
        Unknown = 0,
        NoStatus = 1,
        AlwaysResponse = 2,
        NoResponse = 3,
        NotMeasurable = 4,
        NonMeasured = NotMeasurable,
        DidNotTest = 5,
        CouldNotTest = 6,
        MaskedNoStatus = 257,
        MaskedNoResponse = 259,
        MaskedNotMeasurable = 260
    }
}
