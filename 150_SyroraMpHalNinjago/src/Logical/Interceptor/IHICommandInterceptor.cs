namespace Syrora.MpHal.Ninjago.Logical.Interceptor
{
    /// <summary>
    /// Interceptor to be executed when an HI command is scheduled to execute.
    /// </summary>
    public interface IHICommandInterceptor
    {
        /// <summary>
        /// Name of command to apply to
        /// </summary>
        /// <returns>Name of command to apply to</returns>
        string CommandName { get; }
    }
}
