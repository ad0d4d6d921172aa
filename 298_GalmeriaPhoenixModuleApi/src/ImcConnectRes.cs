namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Ok is the last value, four, not zero, unlike ModuleConnectionResult.
    /// </summary>
    public enum ImcConnectRes : int
    {
        ModuleAlreadyRunning = 0,
        ModuleCategoryDoNotExist = 1, 
        ModuleNotRegistered = 2,
        TooManyRunningModulesOfSameCategory = 3,
        Ok = 4
    }
}
