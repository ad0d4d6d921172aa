/*
 * The choices the marketing consent page can pass to its flow: Grant carries the first and last
 * name the user typed, while NotNow, Privacy and Back carry no data.
 */
namespace Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.Models;

public abstract class GoNextVariant
{
    protected GoNextVariant()
    { }

    public static Grant Grant(string firstName, string lastName)
    {
        return new Grant(firstName, lastName);
    }

    /// <summary>
    /// NotNow, Privacy and Back hold no data, so each is one shared instance created once. Grant
    /// returns a new instance on every call because it carries the names.
    /// </summary>
    public static NotNow NotNow { get; } = new NotNow();

    public static Privacy Privacy { get; } = new Privacy();

    public static Back Back { get; } = new Back();
}

public sealed class Grant : GoNextVariant
{
    public Grant(string firstName, string lastName)
    {
        FirstName = firstName;
        LastName = lastName;
    }

    public string FirstName { get; }

    public string LastName { get; }
}

public sealed class NotNow : GoNextVariant
{
    public NotNow()
    {
    }
}

public sealed class Privacy : GoNextVariant
{
    public Privacy()
    {
    }
}

public sealed class Back : GoNextVariant
{
    public Back()
    {
    }
}
