using Galmeria.Phoenix.Composition;
using System.Threading;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// <see cref="AllowClosingOneWindowEntertainmentStep"/> class controls the steps of allowing
/// or disallowing the closing of the entertainment.
/// <seealso cref="IAllowClosingOneWindowEntertainmentStep"/>.
/// </summary>
[Export(typeof(IAllowClosingOneWindowEntertainmentStep), IsSingleton = true)]
public class AllowClosingOneWindowEntertainmentStep : IAllowClosingOneWindowEntertainmentStep
{
    /// <summary>
    /// An Int to check if a close is possible or not.
    /// </summary>
    private int canClose;

    /// <summary>
    /// Initializes a new instance of the <see cref="AllowClosingOneWindowEntertainmentStep"/> class.
    /// </summary>
    [ImportingConstructor]
    public AllowClosingOneWindowEntertainmentStep()
    {
        // The flag starts at 0, so closing is refused until AllowClosing runs.
        canClose = 0; //False
    }

    /// <summary>
    /// After done with the inside flow now closing is allowed.
    /// </summary>
    public void AllowClosing()
    {
        // Interlocked keeps the flag consistent when allow, disallow and the read come from
        // different threads.
        Interlocked.Exchange(ref canClose, 1); // True
    }

    /// <summary>
    /// When a flow starts closing is not allowed because someone pushed a back button.
    /// </summary>
    public void DisallowClosing()
    {
        Interlocked.Exchange(ref canClose, 0); // False
    }

    /// <summary>
    /// Check if the flow is allowed to be closed.
    /// </summary>
    public bool CanClose
    {
        // CompareExchange with equal values never changes the field and returns its current value,
        // which gives a fenced read. Any value other than 1 reads as false.
        get =>
            Interlocked.CompareExchange(ref canClose, 0, 0) == 1; //Atomic read of the field
    }
}
