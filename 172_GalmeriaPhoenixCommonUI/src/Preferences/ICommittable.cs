namespace Galmeria.Phoenix.CommonUI.Preferences;

/// <summary>
/// Interface which provides a committable behaviour.
/// </summary>
public interface ICommittable
{
    /// <summary>
    /// Returns true if there are uncommitted chages in the object,
    /// false otherwise
    /// </summary>
    bool IsDirty { get; }

    /// <summary>
    /// Commits the changes.
    /// </summary>
    void Commit(object transactionToken);

    /// <summary>
    /// Checkes whether the command operation is valid at this moment.
    /// For instance, a string endered in a TextBox may need to pass some validation before committed.
    /// </summary>
    bool CanCommit();

    /// <summary>
    /// Triggered when Commit operation is completed.
    /// </summary>
    event EventHandler CommitCompleted;
}
