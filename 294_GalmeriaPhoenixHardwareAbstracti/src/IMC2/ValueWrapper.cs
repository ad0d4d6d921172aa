namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

/// <summary>
///     Wrapper class to avoid a runtime exception on cast to a nullable type for some Enum types
/// </summary>
public class ValueWrapper<T>
    where T : struct
{
    public ValueWrapper(T value)
    {
        Value = value;
    }

    public T Value { get; set; }
}
