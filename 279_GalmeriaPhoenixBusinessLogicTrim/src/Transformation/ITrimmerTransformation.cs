namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// One named transformation that reads a trimmer state and carries out a change to it; Execute
    /// returns whether the change succeeded.
    /// </summary>
    internal interface ITrimmerTransformation
    {
        string Name { get; }
        TrimmerTransformationType TransformationType { get; }

        TrimmerState GetTrimmer(TrimmerGetArguments arguments);

        bool Execute(TrimmerChangeArguments arguments);
    }

    /// <summary>
    /// Defines the type of transformation used in the trimmer
    /// </summary>
    internal enum TrimmerTransformationType
    {
        /// <summary>
        /// Modifies a ProdRegs using transformations on application layer
        /// </summary>
        ProdRegsBased = 1,

        /// <summary>
        /// Dummy values returned
        /// </summary>
        Dummy = 2,
    }
}
