/*
 * Abstract base for age groups; each subclass sets the Id through its constructor and implements
 * the membership test and month mapping.
 */
namespace Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup
{
    public abstract class AgeGroup
    {
        public string Id { get; private set; }

        protected AgeGroup(string id)
        {
            Id = id;
        }

        public abstract bool Contains(int ageInMonths);
        public abstract int GetMapping(int month);
    }
}
