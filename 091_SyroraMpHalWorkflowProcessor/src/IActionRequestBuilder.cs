/*
 * Fluent builder: AddAction hands back a token that later AddParameter calls use to attach values,
 * and Build yields the requests.
 */
namespace Syrora.MpHal.WorkflowProcessor
{
    public interface IActionRequestBuilder
    {
        ActionCatalog Catalog { get; }
        IActionRequestBuilder AddAction(string name, out int actionToken);
        IActionRequestBuilder AddParameter(int actionToken, string parameterName, object value);
        ActionRequest[] Build();
    }
}
