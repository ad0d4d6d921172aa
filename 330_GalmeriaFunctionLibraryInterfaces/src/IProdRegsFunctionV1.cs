namespace Galmeria.FunctionLibraryInterfaces
{
    /// <summary>
    /// A named production-register function that a function library binary exports; the
    /// transformation engine loads every concrete implementation and calls it by name.
    /// </summary>
    public interface IProdRegsFunctionV1
    {
        string Name { get; }

        IReadOnlyDictionary<string, object> Execute(IReadOnlyDictionary<string, object> inputValues);
    }
}
