namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.FunctionArguments
{
    /// <summary>
    /// An argument used for a serialized Hal function
    /// </summary>
    public abstract class FunctionArgumentDTOv1
    {
    }

    /// <summary>
    /// Argument containing a custom object
    /// Inherit from FunctionArgumentDTO<TObject> create a generic argument
    /// </summary>
    /// <typeparam name="T">Object to wrap</typeparam>
    public class FunctionArgumentDTOv1<T> : FunctionArgumentDTOv1
    {
        /// <summary>
        /// Value of the type T
        /// </summary>
        public T Value { get; set; } = default!;
    }
}
