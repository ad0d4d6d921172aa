namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces
{
    /// <summary>
    /// Transfers one feature (a set of trimmers) from a source session to a target session.
    /// </summary>
    public interface ITransformer
    {
        /// <summary>
        /// The feature name the transfer settings configuration refers to.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Whether the transformer runs once per side (General) or per transferred program (Program).
        /// </summary>
        TransformerScope Scope { get; set; }

        void Transfer(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope = null);

        SingleFeatureTransferResult GetTransferResult(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap);

        TrimmerTransferPossibility GetTransferPossibility(SessionData sourceSessionData);
    }

    /// <summary>
    /// A transformer written in code; the configuration names it by its Name.
    /// </summary>
    public interface IExplicitTransformer : ITransformer
    {
    }

    /// <summary>
    /// A transformer built from the configuration that copies its covered trimmers as they are.
    /// </summary>
    public interface IDirectTransformer : ITransformer
    {
    }

    /// <summary>
    /// Moves a feature whose trimmer was renamed or remapped between two variabilities.
    /// </summary>
    public interface IBetweenVariabilityTransformer : IExplicitTransformer
    {
    }

    public interface IGainTransformer : IExplicitTransformer
    {
    }

    public interface IMPOTransformer : IExplicitTransformer
    {
    }

    public interface IRationaleTransformer : IExplicitTransformer
    {
    }

    public interface IAutophoneTransformer : IExplicitTransformer
    {
    }

    public interface IAdaptationStepTransformer : IExplicitTransformer
    {
        void SetAdaptationStepToDefaultIfSourceInAutomaticMode(SessionData sourceSessionData, SessionData targetSessionData, StrictSide side, ProgramTransferInfo programScope);
    }

    /// <summary>
    /// The transformer scopes the engine runs: per side (General) or per transferred program (Program).
    /// </summary>
    public enum TransformerScope
    {
        General,
        Program,

        // The name the direct transformer uses for the general scope.
        Unspecific = General,
    }
}
