/*
 * Pairs a ValidationResult value with an Info string, without DataContract attributes.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

public class LoadResult
{
    public ValidationResult Result { get; set; }

    public string Info { get; set; }
}
