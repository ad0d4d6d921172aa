namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    /// <summary>
    /// Classifies a response value as gain, plain output or output tied to input context.
    /// </summary>
    public enum ResponseMetaType
    {
        /// <summary>
        /// value not propritairy
        /// </summary>
        Undefined,
        /// <summary>
        /// ratio value of for example an OutputResponse, e.g. OutputOverInputPressure
        /// </summary>
        Gain,
        /// <summary>
        /// value without context, e.g. InputResponse OutputPressure
        /// </summary>
        Output,
        /// <summary>
        /// value with context, e.g. OutputWithStuimuliDbFs
        /// </summary>
        InputOutput
    }
}
