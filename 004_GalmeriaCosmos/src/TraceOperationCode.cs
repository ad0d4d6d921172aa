namespace Galmeria.Cosmos
{
    /// <summary>
    /// Event ids passed to TraceService.
    /// </summary>
    public static class TraceOperationCode
    {
        public const int None = 0;
    }
}
