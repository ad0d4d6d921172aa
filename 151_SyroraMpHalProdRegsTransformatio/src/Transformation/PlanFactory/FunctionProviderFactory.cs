/*
 * Chooses the one executor provider whose FunctionFormat equals the requested format, ignoring
 * case under the invariant culture. It throws when the provider array is null, or when no provider
 * or several providers match.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.PlanFactory
{
    internal class FunctionProviderFactory : IFunctionProviderFactory
    {
        private readonly Lazy<IFunctionExecutorProvider>[] functionProviders;

        public FunctionProviderFactory(Lazy<IFunctionExecutorProvider>[] functionProviders)
        {
            this.functionProviders = functionProviders;
        }

        public IFunctionExecutorProvider GetFunctionProvider(string functionFormat)
        {
            // Reading Value creates every lazy provider during the filter, not only the matching
            // one. A null FunctionFormat counts as no match.
            var matchingProviders = functionProviders?.Where(provider =>
                provider.Value.FunctionFormat?.Equals(functionFormat, StringComparison.InvariantCultureIgnoreCase) ?? false).ToList();

            if (matchingProviders == null)
            {
                throw new InvalidOperationException(
                    $"{nameof(FunctionProviderFactory)} couldn't find any {nameof(IFunctionExecutorProvider)}s at all. Maybe the constructor imports are not satisfied");
            }
            else if (matchingProviders.Count == 1)
            {
                return matchingProviders.Single().Value;
            }
            else if (matchingProviders.Count < 1)
            {
                throw new InvalidOperationException($"No {nameof(IFunctionExecutorProvider)} was found that supports FunctionFormat: '{functionFormat}'");
            }
            else
            {
                // Aggregate puts each new name in front of the text built so far, so providers A,
                // B, C are listed as C, B, A, each separated by a comma and a new line.
                var allMatchingProviders = matchingProviders.Select(provider => provider.Value.ToString())
                    .Aggregate( (next, message) => $"{message},{Environment.NewLine} " + next);
                throw new InvalidOperationException($"More than one {nameof(IFunctionExecutorProvider)}"
                    + $" was found for FunctionFormat: '{functionFormat}'. Providers found: '{allMatchingProviders}'");
            }
        }
    }
}
