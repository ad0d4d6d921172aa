/*
 * Lists ActSource values; Fitting is an alias sharing Session's value 2.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public enum ActSource
    {
        Unknown = 0,
        Office = 1,
        Session = 2,
        Fitting = Session
    }
}
