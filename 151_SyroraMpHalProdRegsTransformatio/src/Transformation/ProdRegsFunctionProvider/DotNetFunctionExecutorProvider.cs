/*
 * Resolves links of the form "ProdRegsFunctions.Name" to executors for functions loaded from a
 * library binary that the transformation model provider returns for a set of HIID properties.
 * Loaded function lists are cached, so the assembly load and instantiation run only on a cache
 * miss. Each call wraps the single matching function in a new DotNetFunctionExecutor.
 */
using System.Reflection;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Galmeria.FunctionLibraryInterfaces;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.ProdRegsFunctionProvider
{
    /// <summary>
    /// Provides and executes the IProdRegsFunctionV1 found in a binary object pointed to by HIID.
    /// </summary>
    internal class DotNetFunctionExecutorProvider : IFunctionExecutorProvider
    {
        public string FunctionFormat => "dotnet";

        private readonly ITransformationModelProvider transformationModelProvider;

        /// <summary>
        /// Holds up to 5 function lists. GenericModelKeyComparer decides which HIID property
        /// dictionaries count as the same key and so share one loaded library.
        /// </summary>
        private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, List<IProdRegsFunctionV1>> functionLibraries =
            new ConcurrentCache<IReadOnlyDictionary<string, object>, List<IProdRegsFunctionV1>>(
                capacity: 5,
                equalityComparer: new GenericModelKeyComparer());

        public DotNetFunctionExecutorProvider(ITransformationModelProvider transformationModelProvider)
        {
            this.transformationModelProvider = transformationModelProvider ?? throw new ArgumentNullException(nameof(transformationModelProvider), "DotNetFunctionExecutorProvider needs an ITransformationModelProvider for looking up functions when creating an executor.");
        }

        public IFunctionExecutor GetFunctionExecutor(IReadOnlyDictionary<string, object> hiidProperties, string functionLink)
        {
            string[]? nameParts = functionLink?.Split('.');
            // A null link leaves nameParts null, so the check still fails and throws.
            // "ProdRegsFunctions.Gain" passes, while "A.B.C" or "Gain" throw.
            if (nameParts?.Length != 2)
            {
                throw new ArgumentException($"'{functionLink}' must consist of 2 parts split by a '.'", nameof(functionLink));
            }

            var commandName = nameParts[0];
            var functionName = nameParts[1];
            // The prefix check is an exact, case-sensitive string comparison.
            if (commandName != "ProdRegsFunctions")
            {
                throw new ArgumentException($"'{commandName}' is not a valid function name prefix. Use 'ProdRegsFunctions'.", nameof(functionLink));
            }

            var availableFunctions = functionLibraries.GetValue(hiidProperties, ImportAvailableFunctions);

            var matchingFunctions = availableFunctions.Where(f => f.Name == functionName).ToList();
            int matchingFunctionsCount = matchingFunctions.Count;
            // The switch guarantees exactly one match before Single is called, so zero matches or
            // duplicate names fail with InvalidOperationException.
            switch (matchingFunctionsCount)
            {
                case < 1:
                    throw new InvalidOperationException($"No matching function was found for Function: '{functionName}'");
                case > 1:
                    throw new InvalidOperationException($"Multiple matching functions was found for Function: '{functionName}' version '");
            }

            var prodRegsFunction = matchingFunctions.Single();
            return CreateFunctionExecutor(prodRegsFunction);
        }

        private List<IProdRegsFunctionV1> ImportAvailableFunctions(IReadOnlyDictionary<string, object> hiidProperties)
        {
            // Find assembly binary pointed to by HIID 
            var assemblyBinary = transformationModelProvider.GetProdRegsFunctionsLibrary(hiidProperties);

            var assembly = Assembly.Load(assemblyBinary);
            // Reflection counts interfaces as abstract, so this filter drops them along with
            // abstract classes. Every remaining type that implements IProdRegsFunctionV1 is
            // created through its parameterless constructor.
            var types = assembly.GetTypes().Where(t => !t.IsAbstract).ToList(); //we do not support abstract types
            var functionTypes = types.Where(t => typeof(IProdRegsFunctionV1).IsAssignableFrom(t));
            var functions = functionTypes.Select(t => (IProdRegsFunctionV1)Activator.CreateInstance(t)!);
            return functions.ToList();
        }

        private IFunctionExecutor CreateFunctionExecutor(IProdRegsFunctionV1 prodRegsFunction)
        {
            var functionExecutor = new DotNetFunctionExecutor(prodRegsFunction);
            return functionExecutor;
        }
    }
}
