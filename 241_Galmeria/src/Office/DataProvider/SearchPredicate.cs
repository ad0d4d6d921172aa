/*
 * Comparison operators for searches, with EqualTo first at 0.
 */
namespace Galmeria.Office.DataProvider
{
    public enum SearchPredicate
    {
        EqualTo = 0,
        NotEqual,
        LesserThan,
        GreaterThan,
        LesserThanOrEqual,
        GreaterThanOrEqual
    }
}
