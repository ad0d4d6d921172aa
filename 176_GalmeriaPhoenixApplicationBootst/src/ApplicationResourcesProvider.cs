/*
 * Builds a ResourceDictionary that loads AllStrings.xaml from the assembly containing this class,
 * through a relative pack URI. If building it throws an InvalidOperationException or
 * ArgumentException, the error is logged and an empty dictionary is returned instead, so callers
 * always get a dictionary in those cases. Any other exception type reaches the caller.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// The application resources provider.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.Application.ApplicationCore.IApplicationResourcesProvider" />
    [Export(typeof(IApplicationResourcesProvider), IsSingleton = true)]
    public sealed class ApplicationResourcesProvider : IApplicationResourcesProvider
    {
        private const string AllStrings = "AllStrings.xaml";
        private readonly Lazy<ILogging<ApplicationResourcesProvider>> logging;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationResourcesProvider"/> class.
        /// </summary>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public ApplicationResourcesProvider(
            [Instance(IsOptional = true)] Lazy<ILogging<ApplicationResourcesProvider>> logging = null)
        {
            // Logging is optional and may stay null, which is why it is used below with a
            // null-conditional access.
            this.logging = logging;
        }

        /// <inheritdoc />
        public ResourceDictionary GetAllStrings()
        {
            try
            {
                // The assembly's short name goes into the URI, so "App" would give
                // "/App;component/AllStrings.xaml".
                var applicationName = typeof(ApplicationResourcesProvider).Assembly.GetName().Name;

                return new ResourceDictionary
                {
                    Source = new Uri(
                        string.Format(CultureInfo.InvariantCulture, "/{0};component/{1}", applicationName, AllStrings),
                        UriKind.Relative)
                };
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException)
            {
                // When no logger was injected, nothing is logged and the empty dictionary is still
                // returned.
                logging?.Value.Error("Loading AllStrings.xaml resources from exe file failed", ex);
                return new ResourceDictionary();
            }
        }
    }
}
