/*
 * An immutable result of a profile comparison: flags for the changed parts, plus the ages before
 * and after, either of which may be null.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public class PersonalProfileChanges
{
    public PersonalProfileChanges(PersonalProfileChangesEnum changes, int? previousAge, int? newAge)
    {
        Changes = changes;
        PreviousAge = previousAge;
        NewAge = newAge;
    }

    public PersonalProfileChangesEnum Changes { get; }

    public int? PreviousAge { get; }

    public int? NewAge { get; }
}
