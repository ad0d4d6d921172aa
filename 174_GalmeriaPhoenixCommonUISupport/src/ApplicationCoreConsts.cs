namespace Galmeria.Phoenix.ApplicationCore
{
    /// <summary>
    /// Texts the code analysis suppressions of the UI parts name as their justification.
    /// </summary>
    public static class ApplicationCoreConsts
    {
        public const string NotNullJustification = "The argument is checked for null before use or is never null by contract.";
    }
}
