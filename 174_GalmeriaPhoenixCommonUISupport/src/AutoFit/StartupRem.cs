namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Define when (and if) the external measurement instrument should automatically be started.
    /// </summary>
    public enum StartupRem
    {
        /// <summary>
        /// None is 0, so by default nothing starts on its own.
        /// </summary>
        None,
        RemAutoFit
    }
}
