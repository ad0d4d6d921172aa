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
        Ok = 4,
        // The Noah module launcher's failure codes, matched by name in its exception text.
        IGNORED_MODULE_ALREADY_RUNNING = 10,
        ERR_MODULE_NOT_FOUND = 11,
        ERR_SOFTWARE_ALREADY_RUNNING = 12,
        ERR_OPEN_PROCESS = 13,
        ERR_CREATE_PROCESS = 14
    }
}
