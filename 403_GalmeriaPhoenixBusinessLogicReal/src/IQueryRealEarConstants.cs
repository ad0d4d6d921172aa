namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// Access to the real-ear constants by name, optionally for an age in months.
/// </summary>
public interface IQueryRealEarConstants
{
    T GetConstant<T>(string name)
        where T : class;

    T GetConstant<T>(string name, int ageInMonths)
        where T : class;
}
