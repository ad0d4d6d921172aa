namespace Syrora.MpConfig;

/// <summary>
/// Result of an Activation operation
/// </summary>
public class ActivationResult
{
    /// <summary>
    /// Type of activation operation
    /// </summary>
    public enum Kind
    {
        /// <summary>
        /// Activation
        /// </summary>
        Activation,

        /// <summary>
        /// Deactivation
        /// </summary>
        Deactivation,

        /// <summary>
        /// No operation done
        /// </summary>
        None,
        // Names callers use
        Activated = Activation,
        Deactivated = Deactivation,
        AlreadyActivatedOrDeactivated = 3,
    }

    /// <summary>
    /// The code was valid
    /// </summary>
    public bool ValidCode = false;

    /// <summary>
    /// Was the portfolio modified - note ActivationKind.Deactivation will not cause a modification of the portfolio.
    /// </summary>
    public bool PortfolioModified = false;

    /// <summary>
    /// Was the portfolio saved.
    /// </summary>
    public bool PortfolioSaved = false;

    /// <summary>
    /// Type of activation operation.
    /// </summary>
    public ActivationResult.Kind ActivationKind;

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        // The exact type check above guarantees this cast succeeds. All four fields must match, so
        // a subclass's extra state never makes two results equal by accident.
        var other = (ActivationResult)obj;
        return this.PortfolioModified == other.PortfolioModified
               && this.ActivationKind == other.ActivationKind
               && this.PortfolioSaved == other.PortfolioSaved
               && this.ValidCode == other.ValidCode;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Multiplying by 397 can overflow. unchecked lets it wrap instead of throwing, even when
        // the project is built with overflow checking on.
        unchecked
        {
            var hashCode = this.ValidCode.GetHashCode();
            hashCode = (hashCode * 397) ^ this.PortfolioModified.GetHashCode();
            hashCode = (hashCode * 397) ^ this.PortfolioSaved.GetHashCode();
            // The enum's underlying int is mixed in directly: Activation is 0, Deactivation 1 and
            // None 2.
            hashCode = (hashCode * 397) ^ (int)this.ActivationKind;
            return hashCode;
        }
    }
}
