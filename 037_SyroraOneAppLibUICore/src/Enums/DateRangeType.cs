/*
 * Calendar spans for a date range, plus an Invalid marker value.
 */
namespace Syrora.OneApp.Lib.UI.Core.Enums;

public enum DateRangeType
{
    Day = 0,
    Week,
    Month,
    Year,
    Invalid
}
