namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Whether a fitting session starts a new fitting or edits an existing one.
    /// </summary>
    public enum SessionMode
    {
        New,
        EditExisting,
    }
}
